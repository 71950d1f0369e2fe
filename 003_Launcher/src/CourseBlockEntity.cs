/*
 * Holds one course block as plain strings and flags, filled by CourseContent from either built-in
 * resources or web data.
 */
namespace Launcher
{
    public class CourseBlockEntity
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public string Header { get; set; }
        public string Body { get; set; }
        public string ButtonText { get; set; }
        public string Url { get; set; }
        public bool DefaultContent { get; set; }
    }
}
