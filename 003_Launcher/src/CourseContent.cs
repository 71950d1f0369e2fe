/*
 * Builds the list of course blocks for a course tab, either from localized resource strings or
 * from a list of ContentButton records. Both builders append to the same Blocks list instead of
 * replacing it, so calling one after the other, or the same one twice, leaves both sets in the
 * list. Default blocks get DefaultContent true and keep Id and Priority at zero; web blocks copy
 * those values and get false.
 */
using Launcher.Models;
using System.Collections.Generic;

namespace Launcher
{
    public class CourseContent
    {
        private readonly string _name = "CourseContents";

        /// <summary>
        /// Starts empty so CreateDefault and CreateFromWeb can add without a null check; the setter
        /// can still swap in another list, or null.
        /// </summary>
        private List<CourseBlockEntity> _blocks = new List<CourseBlockEntity>();
        public string Name
        {
            get
            {
                return _name;
            }
        }

        public List<CourseBlockEntity> Blocks
        {
            get
            {
                return _blocks;
            }
            set
            {
                _blocks = value;
            }
        }

        public void CreateDefault(string culture)
        {
            var playMarketContent = new CourseBlockEntity
            {
                Header = Properties.Resources.lcl_txt_CourseTab_Crypto_Header,
                Body = Properties.Resources.lcl_txt_CourseTab_Crypto_Info,
                ButtonText = Properties.Resources.lcl_txt_CourseTab_Crypto_ButtonText,
                Url = Properties.Resources.lcl_txt_CourseTab_Crypto_Url,
                DefaultContent = true
            };
            Blocks.Add(playMarketContent);

            // The stock block is added only when culture is exactly "ru"; any other value,
            // including null or "ru-RU", yields just the crypto block.
            if (culture == "ru")
            {
                var stocksContent = new CourseBlockEntity
                {
                    Header = Properties.Resources.lcl_txt_CourseTab_Stock_Header,
                    Body = Properties.Resources.lcl_txt_CourseTab_Stock_Info,
                    ButtonText = Properties.Resources.lcl_txt_CourseTab_Stock_ButtonText,
                    Url = Properties.Resources.lcl_txt_CourseTab_Stock_Url,
                    DefaultContent = true
                };
                Blocks.Add(stocksContent);
            }
        }

        public void CreateFromWeb(List<ContentButton> contents)
        {
            foreach (var block in contents)
            {
                var newBlock = new CourseBlockEntity
                {
                    Id = block.id,
                    Priority = block.priority,
                    Header = block.header,
                    Body = block.content,
                    ButtonText = block.button,
                    Url = block.url,
                    DefaultContent = false
                };
                Blocks.Add(newBlock);
            }
        }
    }
}
