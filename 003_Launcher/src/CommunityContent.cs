/*
 * Builds the Community tab's list of blocks, each a category with its buttons, either from
 * built-in localized resources or from blocks received from a site. Both builders append to the
 * shared Blocks list and never clear it, so calling one twice, or both, leaves both sets of blocks
 * in the list. CreateDefault marks its blocks as default content and adds extra Telegram buttons
 * only for one culture value. CreateFromWeb copies ids and priorities and drops buttons whose link
 * is not an absolute URI.
 */
using Launcher.Properties;
using System.Collections.Generic;

namespace Launcher
{
    /// <summary>
    /// Класс-модель описывает содержимое вкладки "Общение"
    /// </summary>
    public class CommunityContent
    {
        private readonly string name = "CommunityContents";
        public string Name { get { return this.name; } }
        /// <summary>
        /// Starts as an empty list so the builders can Add at once; the setter accepts any list,
        /// and after a null assignment both builders would throw on Add.
        /// </summary>
        private List<CmmBlockEntity> blocks = new List<CmmBlockEntity>();
        public List<CmmBlockEntity> Blocks
        {
            get { return this.blocks; }
            set { this.blocks = value; }
        }

        /// <summary>
        /// Создает контент по умолчанию для вкладки "Общение"
        /// </summary>
        /// <param name="culture">Текущий язык</param>
        public void CreateDefault(string culture)
        {
            // Each block is added to Blocks before its buttons are filled in; the stored block is
            // the same object, so buttons added later still appear in it.
            var youtube = new CmmBlockEntity();
            youtube.Category = "YouTube";
            youtube.Image = "vector_youtube";
            youtube.CmmBtnsEntities = new List<CmmBtnEntity>();
            // Marks the block as built in; CreateFromWeb never sets this flag, so its blocks keep
            // false. Id and Priority stay 0 for all default blocks and buttons.
            youtube.DefaultContent = true;
            this.Blocks.Add(youtube);

            var btnChannel = new CmmBtnEntity();
            btnChannel.Header = Resources.lcl_txt_CommunityTab_Youtube_Channel_Header;
            btnChannel.Body = Resources.lcl_txt_CommunityTab_Youtube_Channel_Info;
            btnChannel.Button = Resources.lcl_txt_CommunityTab_Youtube_Channel_ButtonText;
            btnChannel.Url = Resources.lcl_txt_CommunityTab_Youtube_Channel_Url;
            // An empty tooltip makes CanInfo false for this button.
            btnChannel.ToolTip = "";
            youtube.CmmBtnsEntities.Add(btnChannel);

            // Telegram's button count depends on culture: with "ru" it gets eight (trading,
            // signals, signals stock, traders, chat, chat stock, bot, support bot), otherwise five
            // (trading, signals, traders, bot, support bot).
            var tg = new CmmBlockEntity();
            tg.Category = "Telegram";
            tg.Image = "vector_telegram";
            tg.CmmBtnsEntities = new List<CmmBtnEntity>();
            tg.DefaultContent = true;
            this.Blocks.Add(tg);

            var btnTrading = new CmmBtnEntity();
            btnTrading.Header = Resources.lcl_txt_CommunityTab_Telegram_Trading_Header;
            btnTrading.Body = Resources.lcl_txt_CommunityTab_Telegram_Trading_Info;
            btnTrading.Button = Resources.lcl_txt_CommunityTab_Telegram_Trading_ButtonText;
            btnTrading.Url = Resources.lcl_txt_CommunityTab_Telegram_Trading_Url;
            btnTrading.ToolTip = "";
            tg.CmmBtnsEntities.Add(btnTrading);

            var btnSignals = new CmmBtnEntity();
            btnSignals.Header = Resources.lcl_txt_CommunityTab_Telegram_Signals_Header;
            btnSignals.Body = Resources.lcl_txt_CommunityTab_Telegram_Signals_Info;
            btnSignals.Button = Resources.lcl_txt_CommunityTab_Telegram_Signals_ButtonText;
            btnSignals.Url = Resources.lcl_txt_CommunityTab_Telegram_Signals_Url;
            btnSignals.ToolTip = "";
            tg.CmmBtnsEntities.Add(btnSignals);


            // Exact, case-sensitive string comparison: "ru" adds the button, while "RU" or "ru-RU"
            // do not.
            if (culture == "ru")
            {
                var btnSignalsStock = new CmmBtnEntity();
                btnSignalsStock.Header = Resources.lcl_txt_CommunityTab_Telegram_SignalsStock_Header;
                btnSignalsStock.Body = Resources.lcl_txt_CommunityTab_Telegram_SignalsStock_Info;
                btnSignalsStock.Button = Resources.lcl_txt_CommunityTab_Telegram_SignalsStock_ButtonText;
                btnSignalsStock.Url = Resources.lcl_txt_CommunityTab_Telegram_SignalsStock_Url;
                btnSignalsStock.ToolTip = "";
                tg.CmmBtnsEntities.Add(btnSignalsStock);
            }

            var btnTraders = new CmmBtnEntity();
            btnTraders.Header = Resources.lcl_txt_CommunityTab_Telegram_Traders_Header;
            btnTraders.Body = Resources.lcl_txt_CommunityTab_Telegram_Traders_Info;
            btnTraders.Button = Resources.lcl_txt_CommunityTab_Telegram_Traders_ButtonText;
            btnTraders.Url = Resources.lcl_txt_CommunityTab_Telegram_Traders_Url;
            btnTraders.ToolTip = "";
            tg.CmmBtnsEntities.Add(btnTraders);

          
            // Repeats the same check so these two buttons land after Traders and before the bot
            // buttons, keeping the list order.
            if (culture == "ru")
            {
                var btnChat = new CmmBtnEntity();
                btnChat.Header = Resources.lcl_txt_CommunityTab_Telegram_Chat_Header;
                btnChat.Body = Resources.lcl_txt_CommunityTab_Telegram_Chat_Info;
                btnChat.Button = Resources.lcl_txt_CommunityTab_Telegram_Chat_ButtonText;
                btnChat.Url = Resources.lcl_txt_CommunityTab_Telegram_Chat_Url;
                btnChat.ToolTip = "";
                tg.CmmBtnsEntities.Add(btnChat);

                var btnChatStock = new CmmBtnEntity();
                btnChatStock.Header = Resources.lcl_txt_CommunityTab_Telegram_ChatStock_Header;
                btnChatStock.Body = Resources.lcl_txt_CommunityTab_Telegram_ChatStock_Info;
                btnChatStock.Button = Resources.lcl_txt_CommunityTab_Telegram_ChatStock_ButtonText;
                btnChatStock.Url = Resources.lcl_txt_CommunityTab_Telegram_ChatStock_Url;
                btnChatStock.ToolTip = "";
                tg.CmmBtnsEntities.Add(btnChatStock);
            }

            var btnBot = new CmmBtnEntity();
            btnBot.Header = Resources.lcl_txt_CommunityTab_Telegram_CScalpBot_Header;
            btnBot.Body = Resources.lcl_txt_CommunityTab_Telegram_CScalpBot_Info;
            btnBot.Button = Resources.lcl_txt_CommunityTab_Telegram_CScalpBot_ButtonText;
            btnBot.Url = Resources.lcl_txt_CommunityTab_Telegram_CScalpBot_Url;
            // Only the two bot buttons take their tooltip from resources, so among defaults only
            // they can have CanInfo true, and only if that resource text is non-empty.
            btnBot.ToolTip = Resources.lcl_txt_CommunityTab_Telegram_CScalpBot_ToolTip;
            tg.CmmBtnsEntities.Add(btnBot);

            var btnHelpBot = new CmmBtnEntity();
            btnHelpBot.Header = Resources.lcl_txt_CommunityTab_Telegram_SupportBot_Header;
            btnHelpBot.Body = Resources.lcl_txt_CommunityTab_Telegram_SupportBot_Info;
            btnHelpBot.Button = Resources.lcl_txt_CommunityTab_Telegram_SupportBot_ButtonText;
            btnHelpBot.Url = Resources.lcl_txt_CommunityTab_Telegram_SupportBot_Url;
            btnHelpBot.ToolTip = Resources.lcl_txt_CommunityTab_Telegram_SupportBot_ToolTip;
            tg.CmmBtnsEntities.Add(btnHelpBot);

            // The default blocks end up in the order YouTube, Telegram, Discord, Instagram, all
            // with Priority 0.
            var discord = new CmmBlockEntity();
            discord.Category = "Discord";
            discord.Image =  "vector_discord";
            discord.CmmBtnsEntities = new List<CmmBtnEntity>();
            discord.DefaultContent = true;
            this.Blocks.Add(discord);

            var btnDiscord = new CmmBtnEntity();
            btnDiscord.Header = Resources.lcl_txt_CommunityTab_Discord_Header;
            btnDiscord.Body = Resources.lcl_txt_CommunityTab_Discord_Info;
            btnDiscord.Button = Resources.lcl_txt_CommunityTab_Discord_ButtonText;
            btnDiscord.Url = Resources.lcl_txt_CommunityTab_Discord_Url;
            btnDiscord.ToolTip = "";
            discord.CmmBtnsEntities.Add(btnDiscord);

            var instagram = new CmmBlockEntity();
            instagram.Category = "Instagram";
            instagram.Image =  "vector_instagram";
            instagram.CmmBtnsEntities = new List<CmmBtnEntity>();
            instagram.DefaultContent = true;
            this.Blocks.Add(instagram); 

            var btnInstagram = new CmmBtnEntity();
            btnInstagram.Header = Resources.lcl_txt_CommunityTab_Instagram_Header;
            btnInstagram.Body = Resources.lcl_txt_CommunityTab_Instagram_Info;
            btnInstagram.Button = Resources.lcl_txt_CommunityTab_Instagram_ButtonText;
            btnInstagram.Url = Resources.lcl_txt_CommunityTab_Instagram_Url;
            btnInstagram.ToolTip = "";
            instagram.CmmBtnsEntities.Add(btnInstagram);
        }

        /// <summary>
        /// Создает контент из информации, полученной с сайта
        /// </summary>
        /// <param name="blocks">Список блоков</param>
        public void CreateFromWeb(List<Models.CommunityBlock> blocks)
        {
            // A null blocks list throws here. An empty list adds nothing. Each source block always
            // becomes one entity, even if every button is filtered out below and its button list
            // stays empty.
            foreach (var block in blocks)
            {
                var item = new CmmBlockEntity();
                item.Id = block.id;
                item.Priority = block.priority;
                item.Category = block.category;
                // Stores whatever image string the site sent, whereas CreateDefault stores short
                // names such as "vector_youtube".
                item.Image = block.image;
                item.CmmBtnsEntities = new List<CmmBtnEntity>();
                this.Blocks.Add(item);

                // A block whose contents is null throws here. That happens after the block entity
                // was already added to Blocks.
                foreach (var btn in block.contents)
                {
                    // Keeps a button only if its url parses as a well-formed absolute URI. A
                    // relative path, an empty string or null returns false, and the button is
                    // skipped without any error.
                    if (System.Uri.IsWellFormedUriString(btn.url, System.UriKind.Absolute))
                    {
                        var item2 = new CmmBtnEntity();
                        item2.Id = btn.id;
                        item2.Priority = btn.priority;
                        item2.Header = btn.header;
                        // The site's content field becomes Body; the other fields map by matching
                        // name.
                        item2.Body = btn.content;
                        item2.Button = btn.button;
                        item2.Url = btn.url;
                        // Copied as received; a null or empty tooltip makes CanInfo false for this
                        // button.
                        item2.ToolTip = btn.tooltip;
                        item.CmmBtnsEntities.Add(item2);
                    }
                }
            }
        }
    }
}
