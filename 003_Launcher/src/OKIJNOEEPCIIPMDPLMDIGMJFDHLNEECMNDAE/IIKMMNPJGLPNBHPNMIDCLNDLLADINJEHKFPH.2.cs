namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    using Launcher;
    using Launcher.Entity;
    using Launcher.Services;
    using Launcher.SignalR;
    using Launcher.Updater;
    using Microsoft.AspNetCore.SignalR.Client;
    using MNNNCNNFIFDACPDIEFFDODFFPKLHJIPGPPAH;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    internal partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
    {
        /// <summary>
        /// Every Show and Process method follows the same pattern. The list is parsed or received
        /// on the calling thread, then cleared and rebuilt inside a delegate queued on the view
        /// model's dispatcher. A newer push therefore fully replaces the earlier content instead of
        /// merging with it.
        /// </summary>
        private void ShowSignals(List<SignalBlockEntity> avsig)
        {
            Action invokeMethod = delegate {
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.ClearSignals();
                foreach (SignalBlockEntity entity in avsig)
                {
                    SignalBlockViewModel item = new SignalBlockViewModel();
                    // The view model is created before the check, but an entry with an invalid URL
                    // is dropped instead of being shown half-filled.
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Priority = entity.Priority;
                        item.Header = entity.Header;
                        item.Body = entity.Body;
                        item.ButtonText = entity.ButtonText;
                        // Unlike courses, the signal URL goes through
                        // LHJEBKDJBHKKMCHDDJMLNBCDDHNPOODDBIDM instead of new Uri. Only entries
                        // with an absolute, well-formed URL get that far.
                        item.Url = this.LHJEBKDJBHKKMCHDDJMLNBCDDHNPOODDBIDM(entity.Url);
                        item.DefaultContent = entity.DefaultContent;
                        this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.AvailableSignalsContent.Add(item);
                    }
                }
            };
            // InvokeAsync queues the work and does not wait for it. Items appear after this method
            // returns, and the order of pushes is kept by the dispatcher queue.
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ShowReferralPrograms(List<ReferralBlockEntity> programs)
        {
            Action invokeMethod = delegate {
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.ClearReferralPrograms();
                foreach (ReferralBlockEntity entity in programs)
                {
                    ReferralProgramViewModel item = new ReferralProgramViewModel();
                    item.Id = entity.Id;
                    item.Priority = entity.Prioruty;
                    item.Text = entity.Text;
                    item.Url = entity.Url;
                    item.LightImageUrl = entity.Image;
                    // Unlike banners, the dark URL here is not validated; when ImageAlt is null it
                    // falls back to Image. Neither URL is checked, so referral entries are never
                    // filtered out.
                    item.DarkImageUrl = entity.ImageAlt ?? entity.Image;
                    item.DefaultContent = entity.DefaultContent;
                    // The theme is read once per item when the list arrives. Changing the theme
                    // afterwards does not update these items unless something else calls
                    // SetDarkTheme or SetLightTheme.
                    if (FHOBHFMOLBHAAPIEKLBFKOGNCAKJKOFMBODP.BNCDEFFGOMKKICNKDJNMDMDDGGAFJLIANJGI().Theme == Theme.Dark)
                    {
                        item.SetDarkTheme();
                    }
                    else
                    {
                        item.SetLightTheme();
                    }
                    this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.AvailableReferralProgramsContent.Add(item);
                }
            };
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessHelpCoursesEvent(EventDispatcherEntity message)
        {
            // Parsing happens before the dispatch, so malformed JSON surfaces here, on the
            // receiving thread, and the current courses stay untouched.
            List<CourseBlockEntity> avcourse = JsonParser.ParseCourses(message.EventData);
            Action invokeMethod = delegate {
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.ClearCourses();
                foreach (CourseBlockEntity entity in avcourse)
                {
                    CourseBlockViewModel item = new CourseBlockViewModel();
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Priority = entity.Priority;
                        item.Header = entity.Header;
                        item.Body = entity.Body;
                        item.ButtonText = entity.ButtonText;
                        // The URL was validated as absolute just above, so this constructor is not
                        // expected to throw.
                        item.Url = new Uri(entity.Url);
                        item.DefaultContent = entity.DefaultContent;
                        this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.AvailableCourseContent.Add(item);
                    }
                }
            };
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessLauncherBannersEvents(EventDispatcherEntity message)
        {
            List<BannerEntity> banners = JsonParser.ParseBanners(message.EventData);
            Action invokeMethod = delegate {
                // Banners is replaced rather than cleared, so bindings follow it only if the
                // property raises a change notification. Code that kept the old instance will not
                // see the new items.
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Banners = new ObservableCollection<BannerViewModel>();
                foreach (BannerEntity entity in banners)
                {
                    BannerViewModel item = new BannerViewModel();
                    // Both Url and Image must be absolute URIs, because Image is the fallback for
                    // UriSource in every theme. An entry that fails either check is left out
                    // without any notice.
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute) && Uri.IsWellFormedUriString(entity.Image, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Url = new Uri(entity.Url);
                        item.BannerId = entity.BannerId;
                        item.DefaultContent = entity.DefaultContent;
                        if (FHOBHFMOLBHAAPIEKLBFKOGNCAKJKOFMBODP.BNCDEFFGOMKKICNKDJNMDMDDGGAFJLIANJGI().Theme == Theme.Dark)
                        {
                            // In dark theme the alternative image is used only when it is a
                            // well-formed absolute URI. Otherwise the code falls back to Image,
                            // which the outer check has already validated.
                            if (string.IsNullOrEmpty(entity.AlternativeImage) || !Uri.IsWellFormedUriString(entity.AlternativeImage, UriKind.Absolute))
                            {
                                item.UriSource = new Uri(entity.Image);
                            }
                            else
                            {
                                item.UriSource = new Uri(entity.AlternativeImage);
                            }
                        }
                        else
                        {
                            item.UriSource = new Uri(entity.Image);
                        }
                        this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Banners.Add(item);
                    }
                }
            };
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessLauncherFooterButtonsEvents(EventDispatcherEntity message)
        {
            List<FooterButtonEntity> footers = JsonParser.ParseFooterButtons(message.EventData);
            Action invokeMethod = delegate {
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.FooterButtons.Clear();
                foreach (FooterButtonEntity entity in footers)
                {
                    FooterButtonViewModel item = new FooterButtonViewModel();
                    // Same rule as for banners: Image must be valid because it is the default
                    // icon, and AlternativeImage is optional.
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute) && Uri.IsWellFormedUriString(entity.Image, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Priority = entity.Priority;
                        item.Url = new Uri(entity.Url);
                        item.ToolTip = entity.Title;
                        item.DefaultContent = entity.DefaultContent;
                        if (FHOBHFMOLBHAAPIEKLBFKOGNCAKJKOFMBODP.BNCDEFFGOMKKICNKDJNMDMDDGGAFJLIANJGI().Theme == Theme.Dark)
                        {
                            if (string.IsNullOrEmpty(entity.AlternativeImage) || !Uri.IsWellFormedUriString(entity.AlternativeImage, UriKind.Absolute))
                            {
                                item.UriSource = new Uri(entity.Image);
                            }
                            else
                            {
                                item.UriSource = new Uri(entity.AlternativeImage);
                            }
                        }
                        else
                        {
                            item.UriSource = new Uri(entity.Image);
                        }
                        this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.FooterButtons.Add(item);
                    }
                }
            };
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessLauncherFooterExchangesEvents(EventDispatcherEntity message)
        {
            List<ExchangeEntity> exchanges = JsonParser.ParseFooterExchanges(message.EventData);
            Action invokeMethod = delegate {
                // Exchanges without a valid absolute URL are skipped. Priority is copied as-is and
                // not sorted here.
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Exchanges.Clear();
                foreach (ExchangeEntity entity in exchanges)
                {
                    ExchangeViewModel item = new ExchangeViewModel();
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Url = new Uri(entity.Url);
                        item.Name = entity.Name;
                        item.Priority = entity.Priority;
                        item.DefaultContent = entity.DefaultContent;
                        this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Exchanges.Add(item);
                    }
                }
            };
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessRealTimeSignals(EventDispatcherEntity message)
        {
            List<RealTimeSignalEntity> signals = JsonParser.ParseSignals(message.EventData);
            Action invokeMethod = delegate {
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.RealTimeSignals.Clear();
                // IsSignalsAvailable is only ever set to true here; an empty or null list leaves
                // it at whatever it was before. The foreach below throws if signals is null, and
                // this check does not guard against that.
                if ((signals != null) && (signals.Count > 0))
                {
                    this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.IsSignalsAvailable = true;
                }
                List<RealTimeSignalViewModel> ds = new List<RealTimeSignalViewModel>();
                foreach (RealTimeSignalEntity item in signals)
                {
                    RealTimeSignalViewModel viewModel = new RealTimeSignalViewModel();
                    if (Uri.IsWellFormedUriString(item.Url, UriKind.Absolute))
                    {
                        viewModel.Uri = new Uri(item.Url);
                        viewModel.Symbol = item.Symbol;
                        viewModel.Created = item.Created;
                        // Anything other than Down, including any value added later, is shown as
                        // upward.
                        viewModel.IsUpSide = item.Side != TradeSide.Down;
                        ds.Add(viewModel);
                    }
                }
                // The list is built off to the side and then swapped in as a new collection, so
                // bindings see one replacement instead of one change per item. Clear() above
                // already emptied the old collection, so anyone holding a reference to it now has
                // an empty list.
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.RealTimeSignals = new ObservableCollection<RealTimeSignalViewModel>(ds);
            };
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessUsefulBooks(EventDispatcherEntity message)
        {
            List<BookEntity> books = JsonParser.ParseBooks(message.EventData);
            Action invokeMethod = delegate {
                this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Books.Clear();
                // Books is the only list with an explicit null check. A null parse result just
                // leaves the shelf empty.
                if (books != null)
                {
                    foreach (BookEntity entity in books)
                    {
                        BookViewModel item = new BookViewModel();
                        if (Uri.IsWellFormedUriString(entity.NavigateUrl, UriKind.Absolute) && Uri.IsWellFormedUriString(entity.CoverUriSource, UriKind.Absolute))
                        {
                            item.Id = entity.Id;
                            item.Header = entity.Header;
                            item.Description = entity.Description;
                            item.NavigateUrl = new Uri(entity.NavigateUrl);
                            item.CoverUriSource = new Uri(entity.CoverUriSource);
                            item.DefaultContent = entity.DefaultContent;
                            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Books.Add(item);
                        }
                    }
                }
            };
            this.PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }
    }
}
