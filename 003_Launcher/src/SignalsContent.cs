/*
 * Builds the signals-tab block list, either from built-in resource texts or from web content
 * buttons. Both methods append to Blocks and never clear it, so calling them in sequence or twice
 * stacks duplicate blocks.
 */
using System.Collections.Generic;
using Launcher.Models;

namespace Launcher
{
    public class SignalsContent
    {
        private readonly string _name = "SignalsContents";
        public string Name => _name;
        public List<SignalBlockEntity>Blocks { get; set; } = new List<SignalBlockEntity>();

        /// <summary>
        /// Default blocks keep Id and Priority at 0 and are flagged DefaultContent.
        /// </summary>
        public void CreateDefault(string culture)
        {
            // Signals Crypto Content
            var defaultCrypto = new SignalBlockEntity();
            defaultCrypto.Header = Properties.Resources.lcl_txt_SignalsTab_Crypto_Header;
            defaultCrypto.Body = Properties.Resources.lcl_txt_SignalsTab_Crypto_Info;
            defaultCrypto.ButtonText = Properties.Resources.lcl_txt_SignalsTab_Crypto_ButtonText;
            defaultCrypto.Url = Properties.Resources.lcl_txt_SignalsTab_Crypto_Url;
            defaultCrypto.DefaultContent = true;
            Blocks.Add(defaultCrypto);

            // Signals Stock Content
            if(culture == "ru")
            {
                // The stock block is added only when culture is exactly "ru". The comparison is
                // ordinal, so "ru-RU" or "RU" gets the crypto block alone.
                var defaultStock = new SignalBlockEntity();
                defaultStock.Header = Properties.Resources.lcl_txt_SignalsTab_Stock_Header;
                defaultStock.Body = Properties.Resources.lcl_txt_SignalsTab_Stock_Info;
                defaultStock.ButtonText = Properties.Resources.lcl_txt_SignalsTab_Stock_ButtonText;
                defaultStock.Url = Properties.Resources.lcl_txt_SignalsTab_Stock_Url;
                defaultStock.DefaultContent = true;
                Blocks.Add(defaultStock);
            }
        }

        /// <summary>
        /// Web blocks leave DefaultContent false and copy content into Body. A null list throws
        /// before anything is added.
        /// </summary>
        public void CreateFromWeb(List<ContentButton> contents)
        {
            foreach(var c in contents)
            {
                var block = new SignalBlockEntity();
                block.Id = c.id;
                block.Priority = c.priority;
                block.Header = c.header;
                block.Body = c.content;
                block.ButtonText = c.button;
                block.Url = c.url;
                Blocks.Add(block);
            }
        }
    }
}
