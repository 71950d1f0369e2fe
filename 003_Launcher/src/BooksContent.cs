/*
 * Builds and holds the list of BookEntity items shown as books, from one of two sources.
 * CreateDefault fills it with four fixed entries whose texts, links and cover paths come from the
 * localized Resources, but only for the "ru" culture. CreateFromWeb maps a list of Models.Book
 * records one-to-one into entities. Each call replaces the Books reference with a new list, so
 * whichever method runs last decides the content.
 */
using System.Collections.Generic;
using Launcher.Entity;
using Launcher.Models;
using Launcher.Properties;

namespace Launcher
{
    public class BooksContent
    {
        /// <summary>
        /// Fixed identifier returned by Name; it cannot be changed after construction.
        /// </summary>
        private readonly string _BooksContent = "BooksContent";

        /// <summary>
        /// Starts as an empty list, so Books is never null unless a caller assigns null through the
        /// setter.
        /// </summary>
        private List<BookEntity> _Books = new List<BookEntity>();

        public List<BookEntity> Books
        {
            get { return _Books; }
            set { _Books = value; }
        }

        public string Name
        {
            get { return _BooksContent; }
        }

        /// <summary>
        /// Only the "ru" culture gets default books; for any other culture Books keeps its previous
        /// value, an empty list unless books were loaded before.
        /// </summary>
        public void CreateDefault(string culture)
        {
            if (culture == "ru")
            {
                List<BookEntity> books = new List<BookEntity>();

                BookEntity book1 = new BookEntity();
                book1.Header = Resources.lcl_txt_Books_RiskManager_Header;
                book1.Description = Resources.lcl_txt_Books_RiskManager_Description;
                book1.NavigateUrl = Resources.lcl_txt_Books_RiskManager_Url;
                book1.CoverUriSource = Resources.lcl_txt_Books_RiskManager_Cover;
                // Marks the entry as built-in, unlike entries created in CreateFromWeb, which
                // leave this flag at its default false.
                book1.DefaultContent = true;
                books.Add(book1);


                BookEntity book2 = new BookEntity();
                book2.Header = Resources.lcl_txt_Books_Scalping_Header;
                book2.Description = Resources.lcl_txt_Books_Scalping_Description;
                book2.NavigateUrl = Resources.lcl_txt_Books_Scalping_Url;
                book2.CoverUriSource = Resources.lcl_txt_Books_Scalping_Cover;
                book2.DefaultContent = true;
                books.Add(book2);


                BookEntity book3 = new BookEntity();
                book3.Header = Resources.lcl_txt_Books_PropTrading_Header;
                book3.Description = Resources.lcl_txt_Books_PropTrading_Description;
                book3.NavigateUrl = Resources.lcl_txt_Books_PropTrading_Url;
                book3.CoverUriSource = Resources.lcl_txt_Books_PropTrading_Cover;
                book3.DefaultContent = true;
                books.Add(book3);

                BookEntity book4 = new BookEntity();
                book4.Header = Resources.lcl_txt_Books_OpenCyptoProp_Header;
                book4.Description = Resources.lcl_txt_Books_OpenCyptoProp_Description;
                book4.NavigateUrl = Resources.lcl_txt_Books_OpenCyptoProp_Url;
                book4.CoverUriSource = Resources.lcl_txt_Books_OpenCyptoProp_Cover;
                book4.DefaultContent = true;
                books.Add(book4);

                // Swaps in the new list in one assignment instead of clearing and refilling the
                // old one, so anyone holding the old list keeps it unchanged.
                Books = books;
            }
        }

        /// <summary>
        /// Maps each web record field by field, keeping the input order; an empty input gives an
        /// empty Books list, and a null input throws in the foreach.
        /// </summary>
        public void CreateFromWeb(List<Models.Book> web)
        {
            List<BookEntity> books = new List<BookEntity>();

            foreach (var item in web)
            {
                BookEntity be = new BookEntity();
                be.Id = item.id;
                be.NavigateUrl = item.url;
                be.CoverUriSource = item.image;
                be.Header = item.name;
                be.Description = item.description;
                books.Add(be);
            }
            // Replaces any earlier content, including the default books, with the mapped list.
            Books = books;
        }
    }
}
