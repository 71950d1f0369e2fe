/*
 * Holds referral blocks made of text, image and link; ReferralProgramsContent fills its list
 * either with five built-in entries taken from localized resources or from ReferralProgram records
 * passed in. Each Create call replaces the whole list rather than adding to it, so the last call
 * decides the content. The DefaultContent flag separates built-in entries, set true, from entries
 * built from records, which keep false.
 */
using System.Collections.Generic;
using Launcher.Models;
using Launcher.Properties;

namespace Launcher.Entity
{
    public class ReferralBlockEntity
    {
        private int _id;
        private int _priority;
        private string _text;
        private string _image;
        private string _image_alt;
        private string _url;
        /// <summary>
        /// Marks entries created by CreateDefault; CreateFromWeb leaves it false.
        /// </summary>
        private bool _defaultContent;

        public int Id { get => _id; set => _id = value; }
        public int Prioruty { get => _priority; set => _priority = value; }
        public string Text { get => _text; set => _text = value; }
        public string Image { get => _image; set => _image = value; }
        public string ImageAlt { get => _image_alt; set => _image_alt = value; }
        public string Url { get => _url; set => _url = value; }
        /// <summary>
        /// Product category for the purchase check; the server's programs carry none, so it stays
        /// null unless a cache file holds one.
        /// </summary>
        public string Category { get; set; }
        public bool DefaultContent { get => _defaultContent; set => _defaultContent = value; }
    }
    public class ReferralProgramsContent
    {
        public string Name { get => BName; }
        public List<ReferralBlockEntity> ReferralPrograms { get => BReferralPrograms; set => BReferralPrograms = value; }
        /// <summary>
        /// Fixed name exposed through the read-only Name property.
        /// </summary>
        private readonly string BName = "ReferralProgramsContent";
        /// <summary>
        /// Starts as an empty list, so ReferralPrograms is not null before a Create call unless a
        /// caller assigns null.
        /// </summary>
        private List<ReferralBlockEntity> BReferralPrograms = new List<ReferralBlockEntity>();

        public void CreateDefault()
        {
            // Built-in entries get their text and link from resource strings and a fixed image
            // name; Id, Prioruty, ImageAlt and Category keep their default values.
            List<ReferralBlockEntity> result = new List<ReferralBlockEntity>();
            result.Add(new ReferralBlockEntity
            {
                Text = Resources.lcl_txt_Referral_BinanceText,
                Url = Resources.lcl_txt_BinanceReferralLink,
                Image = "vector_logo_binance",
                DefaultContent = true
            });
            result.Add(new ReferralBlockEntity
            {
                Text = Resources.lcl_txt_Referral_BybitText,
                Url = Resources.lcl_txt_BybitReferralLink,
                Image = "vector_logo_bybit",
                DefaultContent = true
            });
            result.Add(new ReferralBlockEntity
            {
                Text = Resources.lcl_txt_Referral_OKXText,
                Url = Resources.lcl_txt_OKXReferralLink,
                Image = "vector_logo_okx",
                DefaultContent = true
            });
            result.Add(new ReferralBlockEntity
            {
                Text = Resources.lcl_txt_Referral_PhemexText,
                Url = Resources.lcl_txt_PhemexReferralLink,
                Image = "vector_logo_phemex",
                DefaultContent = true
            });
            result.Add(new ReferralBlockEntity
            {
                Text = Resources.lcl_txt_Referral_HuobiText,
                Url = Resources.lcl_txt_HuobiReferralLink,
                Image = "vector_logo_huobi",
                DefaultContent = true
            });
            // Assigning through the property swaps in the new list, so any earlier entries,
            // including ones built from records, are dropped.
            ReferralPrograms = result;

        }
        public void CreateFromWeb(List<ReferralProgram> web)
        {
            List<ReferralBlockEntity> result = new List<ReferralBlockEntity>();
            // Records are mapped field by field in the order given; nothing is sorted by priority
            // here, and DefaultContent and Category stay unset. A null list throws when
            // enumerated.
            foreach (ReferralProgram item in web)
            {
                result.Add(new ReferralBlockEntity
                {
                    Id = item.id,
                    Prioruty = item.priority,
                    Text = item.text,
                    Image = item.image,
                    ImageAlt = item.image_alt,
                    Url = item.url
                });

            }
            ReferralPrograms = result;
        }

    }
}
