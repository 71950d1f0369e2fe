/*
 * Builds the list of footer link buttons, either from four built-in resource entries or from a
 * list of FooterButton records. Each builder fills a fresh list and assigns FooterButtons once at
 * the end, so a call replaces the previous list, and FooterButtons is null until then. Built-in
 * buttons have DefaultContent true, no AlternativeImage, and Id and Priority at zero; web buttons
 * copy those fields and keep DefaultContent false.
 */
using Launcher.Models;
using Launcher.Properties;
using System.Collections.Generic;

namespace Launcher
{
    public class FooterContent
    {
        private readonly string _name = "FooterContent";
        private List<FooterButtonEntity> _footerButtons;

        public string Name
        {
            get
            {
                return _name;
            }
        }
        public List<FooterButtonEntity> FooterButtons
        {
            get
            {
                return _footerButtons;
            }
            set
            {
                _footerButtons = value;
            }
        }

        /// <summary>
        /// Adds four buttons in a fixed order, YouTube, Telegram, VK, Discord; since Priority stays
        /// zero for all of them, list position is their only order.
        /// </summary>
        public void CreateDefault(string culture)
        {
            var newFooterButtons = new List<FooterButtonEntity>();
            var youTubeContent = new FooterButtonEntity
            {
                Url = Resources.lcl_txt_FooterLinks_YouTube,
                Image = Resources.lcl_txt_FooterImage_YouTube,
                Title = Resources.lcl_txt_FooterTooltips_Youtube,
                DefaultContent = true
            };
            newFooterButtons.Add(youTubeContent);

            var telegramContent = new FooterButtonEntity
            {
                Url = Resources.lcl_txt_FooterLinks_Telegram,
                Image = Resources.lcl_txt_FooterImage_Telegram,
                Title = Resources.lcl_txt_FooterTooltips_Telegram,
                DefaultContent = true
            };
            newFooterButtons.Add(telegramContent);

            var vkContent = new FooterButtonEntity
            {
                Url = Resources.lcl_txt_FooterLinks_VK,
                Image = Resources.lcl_txt_FooterImage_VK,
                Title = Resources.lcl_txt_FooterTooltips_VK,
                DefaultContent = true
            };
            newFooterButtons.Add(vkContent);

            var discordContent = new FooterButtonEntity
            {
                Url = Resources.lcl_txt_FooterLinks_Discord,
                Image = Resources.lcl_txt_FooterImage_Discord,
                Title = Resources.lcl_txt_FooterTooltips_Discord,
                DefaultContent = true
            };
            newFooterButtons.Add(discordContent);


            FooterButtons = newFooterButtons;
        }

        /// <summary>
        /// Maps image_alternative to AlternativeImage and copies id, priority, title, url and image
        /// as they are. A null list throws from the foreach before FooterButtons changes, and an
        /// empty list leaves FooterButtons empty rather than null.
        /// </summary>
        public void CreateFromWeb(List<FooterButton> web)
        {
            var newFooterButtons = new List<FooterButtonEntity>();
            foreach (var button in web)
            {
                var newButton = new FooterButtonEntity
                {
                    Id = button.id,
                    Priority = button.priority,
                    Title = button.title,
                    Url = button.url,
                    Image = button.image,
                    AlternativeImage = button.image_alternative
                };
                newFooterButtons.Add(newButton);
            }
            FooterButtons = newFooterButtons;
        }
    }
}
