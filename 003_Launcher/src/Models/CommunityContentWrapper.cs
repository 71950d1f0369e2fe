/*
 * Couples a community block's content with the integer id of its block.
 */
namespace Launcher.Models
{
    public class CommunityContentWrapper
    {
        public CommunityBlockContent content { get; set; }
        public int blockId { get; set; }
    }
}
