/*
 * Applies pushed content events for course blocks, exchange links, community blocks and their
 * buttons, and footer buttons to the main window's bound collections and, for community and footer
 * content, to the models held by ContentService. Every handler runs its work through
 * _mainWindow.Execute, so nothing happens while _mainWindow is null. Received items follow one
 * pattern: reject a malformed absolute URL, build a view model or entity, drop any entry with the
 * same id, and, when access is set, clear DefaultContent entries and insert the new item before
 * the first entry of lower priority. Delete handlers remove by id, and an emptied window
 * collection triggers the matching ContentService reset.
 */
using Launcher;
using Launcher.Helpers;
using Launcher.Services;
using Launcher.Updater;
using Launcher.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
    {
        /// <summary>
        /// Acts as an upsert on AvailableCourseContent: the entry with the same id is always taken
        /// out, and the new block goes back in only when content.access is true, so a message with
        /// access false works as a delete.
        /// </summary>
        private void EventControll_ContentButtonReceived(ContentButton content)
        {
            _mainWindow?.Execute(() =>
            {
                // The URL is checked before anything is removed, so a malformed url leaves any
                // existing block with this id in place.
                if (!Uri.IsWellFormedUriString(content.url, UriKind.Absolute))
                    return;

                var courseBlock = new CourseBlockViewModel()
                {
                    Id = content.id,
                    Priority = content.priority,
                    Header = content.header,
                    Body = content.content,
                    ButtonText = content.button,
                    Url = new Uri(content.url)
                };

                var courses = _mainWindow.AvailableCourseContent;

                var existingCourse = courses?.FirstOrDefault(x => x.Id == content.id);

                // Removing the old copy first means an update is re-placed by its possibly changed
                // priority rather than replaced at its old index.
                if (existingCourse != null)
                    courses.Remove(existingCourse);


                if (content.access)
                {
                    // ToList copies the matches before removal, so the collection is not changed
                    // while the Where is still enumerating it; default placeholder blocks
                    // disappear as soon as one accessible block arrives.
                    courses?.Where(x => x.DefaultContent).ToList().ForEach(x => courses.Remove(x));

                    // Inserting before the first lower priority keeps a descending list sorted,
                    // with ties after existing equals. Example: priorities [10, 5, 1] and a new 5
                    // find the 1 at index 2, giving [10, 5, 5, 1]; a new 0 finds nothing and is
                    // appended.
                    var first_pr_content = courses?.FirstOrDefault(x => x.Priority < content.priority);

                    if (first_pr_content == null)
                    {
                        courses?.Add(courseBlock);
                    }
                    else
                    {
                        int pr_index = courses.IndexOf(first_pr_content);

                        courses.Insert(pr_index, courseBlock);
                    }
                }

                // When courses is null the comparison null == 0 is false, so a reset happens only
                // for an existing but empty collection.
                if (courses?.Count == 0)
                    ContentService.ResetCourses();
            });
        }

        /// <summary>
        /// Removes the course block with the matching id; only content.id is read from the message.
        /// </summary>
        private void EventControll_ContentButtonDeleted(ContentButton content)
        {
            _mainWindow?.Execute(() =>
            {
                var courses = _mainWindow.AvailableCourseContent;

                var course = courses?.FirstOrDefault(x => x.Id == content.id);

                if (course != null)
                    courses.Remove(course);

                // Deleting the last block restores the service's course content through
                // ResetCourses.
                if (courses?.Count == 0)
                    ContentService.ResetCourses();
            });
        }

        /// <summary>
        /// Same upsert as course blocks, applied to the window's Exchanges collection.
        /// </summary>
        private void EventControll_ExchangeButtonReceived(Launcher.Models.Exchange exchange)
        {
            _mainWindow?.Execute(() =>
            {
                // Malformed exchange URLs leave the collection unchanged, including any entry
                // already present with this id.
                if (!Uri.IsWellFormedUriString(exchange.url, UriKind.Absolute))
                    return;

                var exch = new Launcher.ExchangeViewModel()
                {
                    Id = exchange.id,
                    Name = exchange.name,
                    Url = new Uri(exchange.url),
                    Priority = exchange.priority
                };

                var exchanges = _mainWindow.Exchanges;

                var existingExch = exchanges?.FirstOrDefault(x => x.Id == exchange.id);

                if (existingExch != null)
                    exchanges.Remove(existingExch);

                if (exchange.access)
                {                  
                    // Any accessible exchange evicts all DefaultContent entries before it is
                    // placed.
                    exchanges?.Where(x => x.DefaultContent).ToList().ForEach(x => exchanges.Remove(x));

                    // Same placement rule as course blocks: the new link goes in front of the
                    // first entry whose priority is lower, or at the end if none is lower.
                    var _pr_content = exchanges?.FirstOrDefault(x => x.Priority < exchange.priority);

                    if (_pr_content == null)
                    {
                        exchanges?.Add(exch);
                    }
                    else
                    {
                        var pr_index = exchanges.IndexOf(_pr_content);

                        exchanges.Insert(pr_index, exch);
                    }
                }                

                // An empty exchange list after the update triggers ResetExchanges; a null list
                // does not.
                if (exchanges?.Count == 0)
                    ContentService.ResetExchanges();
            });
        }

        /// <summary>
        /// Removes the exchange with the matching id and resets exchange content if the list
        /// becomes empty.
        /// </summary>
        private void EventControll_ExchangeButtonDeleted(Launcher.Models.Exchange exchange)
        {
            _mainWindow?.Execute(() =>
            {
                var exchanges = _mainWindow.Exchanges;

                var exch = exchanges?.FirstOrDefault(x => x.Id == exchange.id);

                if (exch != null)
                    exchanges.Remove(exch);

                if (exchanges?.Count == 0)
                    ContentService.ResetExchanges();
            });
        }

        /// <summary>
        /// Updates community blocks in two stores through two separate Execute calls: first the
        /// CmmBlockEntity list in ContentService.CommunityContent, then the CmmBlockViewModel list
        /// in AvailableCmmContent. Each pass rechecks the image URL and builds its own button
        /// objects, so the two stores never share button instances.
        /// </summary>
        private void EventControll_CommunityBlockReceived(CommunityBlock block)
        {
            _mainWindow?.Execute(() => {
                // Only the block image is validated; button urls are copied as plain strings
                // without a check.
                if (!Uri.IsWellFormedUriString(block.image, UriKind.Absolute))
                    return;

                var blockHGEntities = new CmmBlockEntity()
                {
                    Id = block.id,
                    Priority = block.priority,
                    Category = block.category,
                    Image = block.image
                };

                // A null contents list still yields an empty button list, so the stored block
                // never gets a null CmmBtnsEntities.
                var btns = new List<CmmBtnEntity>();

                if (block.contents != null)
                {
                    foreach (var item in block.contents)
                    {
                        var ent = new CmmBtnEntity();

                        ent.Id = item.id;
                        ent.Priority = item.priority;
                        ent.Header = item.header;
                        ent.Button = item.button;
                        ent.Url = item.url;
                        ent.Body = item.content;
                        ent.ToolTip = item.tooltip;

                        btns.Add(ent);
                    }
                }

                blockHGEntities.CmmBtnsEntities = btns;

                var blocks = ContentService.CommunityContent.Blocks;

                var existingBlock = blocks?.FirstOrDefault(x => x.Id == block.id);

                if (existingBlock != null)
                    blocks.Remove(existingBlock);

                // Same access, default-eviction and priority-insertion rules as the other received
                // handlers, applied to the service model.
                if (block.access)
                {
                    blocks?.Where(x => x.DefaultContent).ToList().ForEach(x => blocks.Remove(x));

                    var pr_content = blocks?.FirstOrDefault(x => x.Priority < block.priority);

                    if (pr_content == null)
                    {
                        blocks?.Add(blockHGEntities);
                    }
                    else
                    {
                        var pr_index = blocks.IndexOf(pr_content);

                        blocks.Insert(pr_index, blockHGEntities);
                    }
                }
            });

            // Second pass mirrors the first on the window collection and is the only one that
            // recalculates buttons or resets community content.
            _mainWindow?.Execute(() => {
                if (!Uri.IsWellFormedUriString(block.image, UriKind.Absolute))
                    return;

                var blocks = _mainWindow.AvailableCmmContent;

                var blockHGEntities = new CmmBlockViewModel()
                {
                    Id = block.id,
                    Priority = block.priority,
                    Category = block.category,
                    ImageUrl = block.image
                };

                // Fresh CmmBtnEntity objects are built here, independent of those given to the
                // service model in the first pass.
                var btns = new List<CmmBtnEntity>();

                if (block.contents != null)
                {
                    foreach (var item in block.contents)
                    {
                        var ent = new CmmBtnEntity();

                        ent.Id = item.id;
                        ent.Priority = item.priority;
                        ent.Header = item.header;
                        ent.Button = item.button;
                        ent.Url = item.url;
                        ent.Body = item.content;
                        ent.ToolTip = item.tooltip;

                        btns.Add(ent);
                    }
                }

                blockHGEntities.CmmBtnsEntities = btns;

                var existingBlock = blocks?.FirstOrDefault(x => x.Id == block.id);

                if (existingBlock != null)
                    blocks.Remove(existingBlock);

                if (block.access)
                {
                    blocks?.Where(x => x.DefaultContent).ToList().ForEach(x => blocks.Remove(x));

                    var pr_content = blocks?.FirstOrDefault(x => x.Priority < block.priority);

                    if (pr_content == null)
                    {
                        blocks?.Add(blockHGEntities);
                    }
                    else
                    {
                        var pr_index = blocks.IndexOf(pr_content);

                        blocks.Insert(pr_index, blockHGEntities);
                    }
                }

                // Called after every valid receive, whether the block was inserted or only removed
                // because access was false.
                _mainWindow.ReCal_CmmBlockButtons();

                // The empty check looks only at the window collection; the service list is not
                // checked.
                if (blocks?.Count == 0)
                    ContentService.ResetCommunity();
            });
        }

        /// <summary>
        /// Removes the block by id from the service model first, then from the window collection.
        /// </summary>
        private void EventControll_CommunityBlockDeleted(CommunityBlock block)
        {
            _mainWindow?.Execute(() =>
            {
                var blocks = ContentService.CommunityContent.Blocks;

                var existingBlockHG = blocks?.FirstOrDefault(x => x.Id == block.id);

                if (existingBlockHG != null)
                    blocks.Remove(existingBlockHG);
            });

            _mainWindow?.Execute(() =>
            {
                var blocks = _mainWindow.AvailableCmmContent;

                var existingBlock = blocks?.FirstOrDefault(x => x.Id == block.id);

                if (existingBlock != null)
                {
                    blocks.Remove(existingBlock);

                    // Button layout is recalculated only when a block was actually removed from
                    // the window.
                    _mainWindow.ReCal_CmmBlockButtons();
                }

                if (blocks?.Count == 0)
                    ContentService.ResetCommunity();
            });
        }

        /// <summary>
        /// Despite being a modification event, the button whose id matches wrapper.content.id is
        /// removed from both stores, and nothing is re-added.
        /// </summary>
        private void EventControll_CommunityBlockContentModified(CommunityContentWrapper wrapper)
        {
            _mainWindow?.Execute(() =>
            {
                var _content = wrapper.content;

                if (_content == null)
                    return;

                // Finds the first block whose button list contains the id; a matching button in
                // any later block is left untouched.
                var _btns = ContentService.CommunityContent.Blocks
                    .Select(block => block.CmmBtnsEntities)
                    .FirstOrDefault(x => x.Any(y => y.Id == _content.id));

                var _btn = _btns?.FirstOrDefault(x => x.Id == _content.id);

                if(_btn != null)
                {
                    _btns.Remove(_btn);                   

                    // Reloads community content only when a button was actually removed from the
                    // service model.
                    LoadContent("CommunityContent");
                }
            });

            _mainWindow?.Execute(() =>
            {
                var _content = wrapper.content;

                if (_content == null)
                    return;

                // Unlike the first pass, which refreshes through LoadContent, this pass refreshes
                // the window's layout with ReCal_CmmBlockButtons.
                var _btns = _mainWindow.AvailableCmmContent
                    .Select(block => block.CmmBtnsEntities)
                    .FirstOrDefault(x => x.Any(y => y.Id == _content.id));

                var _btn = _btns?.FirstOrDefault(x => x.Id == _content.id);

                if(_btn != null)
                {
                    _btns.Remove(_btn);

                    _mainWindow.ReCal_CmmBlockButtons();
                }
            });
        }

        /// <summary>
        /// Removes a button only from the window's AvailableCmmContent, then reloads community
        /// content instead of recalculating buttons; the service model is not searched.
        /// </summary>
        private void EventControll_CommunityButtonDeleted(CommunityBlockContent сontent)
        {
            _mainWindow?.Execute(() =>
            {
                // If AvailableCmmContent is null, _btns stays null and the handler does nothing.
                var _btns = _mainWindow.AvailableCmmContent?
                    .Select(block => block.CmmBtnsEntities)
                    .FirstOrDefault(x => x.Any(y => y.Id == сontent.id));

                var existingBtns = _btns?.FirstOrDefault(x => x.Id == сontent.id);

                if (existingBtns != null)
                {
                    _btns.Remove(existingBtns);

                    LoadContent("CommunityContent");
                }
            });
        }

        /// <summary>
        /// Updates footer buttons in the service model and then in the window; both the link url
        /// and the image must be well-formed absolute URIs, and each pass holds at most five
        /// entries.
        /// </summary>
        private void EventControll_FooterButtonReceived(FooterButton footer)
        {
            _mainWindow?.Execute(() =>
            {
                if (!Uri.IsWellFormedUriString(footer.url, UriKind.Absolute) || !Uri.IsWellFormedUriString(footer.image, UriKind.Absolute))
                    return;

                var ftr = new FooterButtonEntity()
                {
                    Id = footer.id,
                    Priority = footer.priority,
                    Title = footer.title,
                    Url = footer.url,
                    Image = footer.image,
                    AlternativeImage = footer.image_alternative
                };

                var footers = ContentService.FooterContent.FooterButtons;

                var existingFtr = footers?.FirstOrDefault(x => x.Id == footer.id);

                if (existingFtr != null)
                    footers.Remove(existingFtr);

                if (footer.access)
                {
                    footers?.Where(x => x.DefaultContent).ToList().ForEach(x => footers.Remove(x));

                    // The cap counts entries after the same id and the defaults were removed.
                    // Example: five footers including this id drop to four, so the update fits;
                    // five footers without it stay at five, and the new button is dropped.
                    if (footers != null && footers.Count < 5)
                    {
                        // Priority placement matches the other handlers: before the first lower
                        // priority, otherwise appended.
                        var firtPr_ftr = footers?.FirstOrDefault(x => x.Priority < footer.priority);

                        if (firtPr_ftr == null)
                        {
                            footers.Add(ftr);
                        }
                        else
                        {
                            int index = footers.IndexOf(firtPr_ftr);

                            footers.Insert(index, ftr);
                        }
                    }
                }
            });

            // Builds the window's view model, where the image is chosen by theme; the service
            // entity in the first pass keeps both image strings as received.
            _mainWindow?.Execute(() =>
            {
                if (!Uri.IsWellFormedUriString(footer.url, UriKind.Absolute) || !Uri.IsWellFormedUriString(footer.image, UriKind.Absolute))
                    return;

                var footerBtn = new FooterButtonViewModel()
                {
                    Id = footer.id,
                    Priority = footer.priority,
                    ToolTip = footer.title,
                    Url = new Uri(footer.url)
                };

                // With the dark theme, image_alternative is used only when it is a well-formed
                // absolute URI; otherwise the regular image is used. Other themes always use the
                // regular image.
                if (SaveReader.Settings.Theme == Theme.Dark)
                {
                    if(string.IsNullOrEmpty(footer.image_alternative) || !Uri.IsWellFormedUriString(footer.image_alternative, UriKind.Absolute))
                    {
                        footerBtn.UriSource = new Uri(footer.image);                        
                    }
                    else
                    {
                        footerBtn.UriSource = new Uri(footer.image_alternative);
                    }
                }
                else
                {
                    footerBtn.UriSource = new Uri(footer.image);
                }

                var footers = _mainWindow.FooterButtons;
                
                var existingFtr = footers?.FirstOrDefault(x => x.Id == footer.id);

                if (existingFtr != null)
                    footers.Remove(existingFtr);

                if (footer.access)
                {
                    footers?.Where(x => x.DefaultContent).ToList().ForEach(x => footers.Remove(x));

                    // Same five-entry cap as the service model, checked again on the window
                    // collection.
                    if (footers != null && footers.Count < 5)
                    {
                        var pr_ftr = footers?.FirstOrDefault(x => x.Priority < footer.priority);

                        if (pr_ftr == null)
                        {
                            footers.Add(footerBtn);
                        }
                        else
                        {
                            int index = footers.IndexOf(pr_ftr);

                            footers.Insert(index, footerBtn);
                        }
                    }
                }

                // Only this pass resets footer content, and only when the window's footer list
                // exists and is empty.
                if (footers?.Count == 0)
                    ContentService.ResetFooter();
            });
        }

        
    }
}
