/*
 * Builds the list of exchange links, either from a fixed set of resource entries or from a list of
 * Exchange records. Unlike CourseContent, each builder fills a fresh local list and assigns it to
 * Exchanges only at the end, so a call replaces whatever list was there before. Exchanges is null
 * until one of the builders runs or a caller sets it.
 */
using Launcher.Models;
using Launcher.Properties;
using System.Collections.Generic;

namespace Launcher
{
    public class ExchangeContent
    {
        private readonly string _name = "ExchangeContent";
        private List<ExchangeEntity> _exchanges;
        public string Name
        {
            get
            {
                return _name;
            }
        }

        public List<ExchangeEntity> Exchanges
        {
            get
            {
                return _exchanges;
            }
            set
            {
                _exchanges = value;
            }
        }

        /// <summary>
        /// Produces ten entries in a fixed order, each marked DefaultContent with Id and Priority
        /// left at zero, so list position is their only ordering.
        /// </summary>
        public void CreateDefault()
        {
            var exchanges = new List<ExchangeEntity>();

            var binance = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_BinanceFutMain,
                Name = Properties.Resources.lcl_txt_Exchanges_Binance,
                DefaultContent = true
            };
            exchanges.Add(binance);

            var exmo = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_EXMO,
                Name = Properties.Resources.lcl_txt_Exchanges_Exmo,
                DefaultContent = true
            };
            exchanges.Add(exmo);

            var okex = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_OKEx,
                Name = Properties.Resources.lcl_txt_Exchanges_Okex,
                DefaultContent = true
            };
            exchanges.Add(okex);

            var dydx = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_dYdXMain,
                Name = Properties.Resources.lcl_txt_Exchanges_Dydx,
                DefaultContent = true
            };
            exchanges.Add(dydx);

            var huobi = new ExchangeEntity()
            {
                Url = Resources.txt_HyperLink_Huobi,
                Name = Properties.Resources.lcl_txt_Exchanges_Huobi,
                DefaultContent = true
            };
            exchanges.Add(huobi);

            var bybit = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_BybitMain,
                Name = Properties.Resources.lcl_txt_Exchanges_Bybit,
                DefaultContent = true
            };
            exchanges.Add(bybit);

            var bitfinex = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_BitfinexMain,
                Name = Properties.Resources.lcl_txt_Exchanges_Bitfinex,
                DefaultContent = true
            };
            exchanges.Add(bitfinex);

            var mosexchange = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_FinamMain,
                Name = Properties.Resources.lcl_txt_Exchanges_Finam,
                DefaultContent = true
            };
            exchanges.Add(mosexchange);

            var spbexchange = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_ItiCapitalMain,
                Name = Properties.Resources.lcl_txt_Exchanges_Iti,
                DefaultContent = true
            };
            exchanges.Add(spbexchange);

            var quik = new ExchangeEntity()
            {
                Url = Resources.txt_HypLink_Quik,
                Name = Properties.Resources.lcl_txt_Exchanges_Quik,
                DefaultContent = true
            };
            exchanges.Add(quik);

            // Assigning once at the end means Exchanges never holds a partly built list, and a
            // list reference obtained earlier from Exchanges is not modified.
            Exchanges = exchanges;
        }

        /// <summary>
        /// Copies id, url, name and priority from each web record, while DefaultContent keeps its
        /// default of false. A null argument throws from the foreach before Exchanges is touched,
        /// and an empty list sets Exchanges to an empty list.
        /// </summary>
        public void CreateFromWeb(List<Exchange> web)
        {
            var newExchangeList = new List<ExchangeEntity>();
            foreach (var exchange in web)
            {
                var newExchange = new ExchangeEntity()
                {
                    Id = exchange.id,
                    Url = exchange.url,
                    Name = exchange.name,
                    Priority = exchange.priority
                };
                newExchangeList.Add(newExchange);
            }
            Exchanges = newExchangeList;
        }
    }
}
