/*
 * Keeps the main window's view-model collections in step with ContentService. Start subscribes the
 * handlers to ContentService events, then runs ContentService.InitializeAsync(LoadContent) and the
 * update check on thread-pool tasks. The handlers shown here pass their work through
 * _mainWindow.Execute, find entries by id, and remove, replace or insert view models; where a
 * collection ends up empty they call the matching ContentService.Reset method. LoadContent and
 * ApplyTheme rebuild whole collections from ContentService's entity lists. Stop shuts the
 * application down once, and the remaining helpers wait for update info, start a process with an
 * exit handler, or open a file's folder in the shell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Launcher;
using Launcher.Extensions;
using Launcher.Helper;
using Launcher.Models;
using Launcher.Entity;
using Launcher.Services;
using Launcher.SubApps;
using Launcher.Service;
using Launcher.Updater;
using Launcher.Properties;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Win32;
using Newtonsoft.Json;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using RestSharp;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;

internal partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
{
	/// <summary>
	/// Removes the footer with footer.id from two places in separate Execute calls:
	/// ContentService's entity list and the window's view models. Only the view-model pass checks
	/// for an empty list and calls ResetFooter. Nothing happens while _mainWindow is null.
	/// </summary>
	private void RemoveFooterButton(Launcher.Models.FooterButton footer)
	{
		if (_mainWindow != null)
		{
			_mainWindow.Execute(delegate
			{
				List<FooterButtonEntity> footerButtons = ContentService.FooterContent.FooterButtons;
				// FirstOrDefault removes only the first entry with a matching Id, so a second
				// entry with the same Id stays in the list.
				FooterButtonEntity footerButtonEntity = footerButtons?.FirstOrDefault((FooterButtonEntity x) => x.Id == footer.id);
				if (footerButtonEntity != null)
				{
					footerButtons.Remove(footerButtonEntity);
				}
			});
			_mainWindow.Execute(delegate
			{
				System.Collections.ObjectModel.ObservableCollection<FooterButtonViewModel> footerButtons = _mainWindow.FooterButtons;
				FooterButtonViewModel footerButtonViewModel = footerButtons?.FirstOrDefault((FooterButtonViewModel x) => x.Id == footer.id);
				if (footerButtonViewModel != null)
				{
					footerButtons.Remove(footerButtonViewModel);
				}
				// When the collection is null, ?.Count gives null and the comparison is false, so
				// ResetFooter runs only for a real, empty collection.
				if (footerButtons?.Count == 0)
				{
					ContentService.ResetFooter();
				}
			});
		}
	}

	/// <summary>
	/// Adds or replaces a signal block by id. If content.url is not an absolute well-formed URI,
	/// nothing changes and any old entry stays. Otherwise the old entry is always removed, and the
	/// new one goes in only when content.access is true, so access = false acts as a removal.
	/// </summary>
	private void UpdateSignalContent(Launcher.Models.ContentButton content)
	{
		if (_mainWindow != null)
		{
			_mainWindow.Execute(delegate
			{
				if (Uri.IsWellFormedUriString(content.url, UriKind.Absolute))
				{
					SignalBlockViewModel signalBlockViewModel = new SignalBlockViewModel
					{
						Id = content.id,
						Priority = content.priority,
						Header = content.header,
						Body = content.content,
						ButtonText = content.button,
						Url = new Uri(content.url)
					};
					ObservableCollectionNoReset<SignalBlockViewModel> signals = _mainWindow.AvailableSignalsContent;
					SignalBlockViewModel signalBlockViewModel2 = signals?.FirstOrDefault((SignalBlockViewModel x) => x.Id == content.id);
					if (signalBlockViewModel2 != null)
					{
						signals.Remove(signalBlockViewModel2);
					}
					if (content.access)
					{
						// The matches are copied with ToList before removal, so signals is not
						// changed while it is being enumerated. Once real content arrives, every
						// DefaultContent placeholder goes.
						signals?.Where((SignalBlockViewModel x) => x.DefaultContent).ToList().ForEach(delegate(SignalBlockViewModel x)
						{
							signals.Remove(x);
						});
						// This keeps the list in descending priority. For example, with priorities
						// [9, 5, 2] and a new priority of 5, the first entry below 5 is 2 at index
						// 2, giving [9, 5, 5, 2]. Equal priorities land after the existing ones,
						// and a new lowest priority is appended.
						SignalBlockViewModel signalBlockViewModel3 = signals?.FirstOrDefault((SignalBlockViewModel x) => x.Priority < content.priority);
						if (signalBlockViewModel3 == null)
						{
							signals?.Add(signalBlockViewModel);
						}
						else
						{
							int index = signals.IndexOf(signalBlockViewModel3);
							signals.Insert(index, signalBlockViewModel);
						}
					}
					// This is reached when access is false and the removal emptied the list;
					// ResetSignals then runs.
					if (signals?.Count == 0)
					{
						ContentService.ResetSignals();
					}
				}
			});
		}
	}

	/// <summary>
	/// Removes the first signal block with content.id and calls ResetSignals if the collection is
	/// then empty; a null collection skips both steps.
	/// </summary>
	private void RemoveSignalContent(Launcher.Models.ContentButton content)
	{
		if (_mainWindow != null)
		{
			_mainWindow.Execute(delegate
			{
				ObservableCollectionNoReset<SignalBlockViewModel> availableSignalsContent = _mainWindow.AvailableSignalsContent;
				SignalBlockViewModel signalBlockViewModel = availableSignalsContent?.FirstOrDefault((SignalBlockViewModel x) => x.Id == content.id);
				if (signalBlockViewModel != null)
				{
					availableSignalsContent.Remove(signalBlockViewModel);
				}
				if (availableSignalsContent?.Count == 0)
				{
					ContentService.ResetSignals();
				}
			});
		}
	}

	/// <summary>
	/// Adds a banner under a new unique Id and then drops the older banner with the same BannerId,
	/// so the replacement is in Banners before the old one leaves.
	/// </summary>
	private void UpdateStaticBanner(Launcher.Models.Banner bannerInfo)
	{
		if (_mainWindow != null)
		{
			// The "static_banner_" prefix is what RemoveBroadcastBanner checks for, so a broadcast
			// id can never remove a banner created here.
			string guid = string.Format("static_banner_{0}", Guid.NewGuid());
			_mainWindow.Execute(delegate
			{
				BannerViewModel item = new BannerViewModel
				{
					Id = guid,
					BannerId = bannerInfo.id,
					Url = new Uri(bannerInfo.url),
					UriSource = new Uri(bannerInfo.image)
				};
				_mainWindow.Banners.Add(item);
			});
			// This removes the earlier banner whose BannerId equals bannerInfo.id. The banner just
			// added carries the same BannerId but the generated Id, so it is not the one removed.
			_mainWindow.Execute(delegate
			{
				BannerViewModel bannerViewModel = _mainWindow.Banners.FirstOrDefault((BannerViewModel x) => x.BannerId == bannerInfo.id && x.Id != guid);
				if (bannerViewModel != null)
				{
					_mainWindow.Banners.Remove(bannerViewModel);
				}
			});
		}
	}

	/// <summary>
	/// Removes the first banner with bannerInfo.id by BannerId, first from the window's view
	/// models, then from ContentService's entity list. ResetBanners is chosen from the entity
	/// list's count, not the view-model count.
	/// </summary>
	private void RemoveBanner(Launcher.Models.Banner bannerInfo)
	{
		if (_mainWindow != null)
		{
			_mainWindow.Execute(delegate
			{
				System.Collections.ObjectModel.ObservableCollection<BannerViewModel> banners = _mainWindow.Banners;
				BannerViewModel bannerViewModel = banners?.FirstOrDefault((BannerViewModel x) => x.BannerId == bannerInfo.id);
				if (bannerViewModel != null)
				{
					banners.Remove(bannerViewModel);
				}
			});
			_mainWindow.Execute(delegate
			{
				List<BannerEntity> banner = ContentService.BannerContent.Banner;
				BannerEntity bannerEntity = banner?.FirstOrDefault((BannerEntity x) => x.BannerId == bannerInfo.id);
				if (bannerEntity != null)
				{
					banner.Remove(bannerEntity);
				}
				if (banner?.Count == 0)
				{
					ContentService.ResetBanners();
				}
			});
		}
	}

	/// <summary>
	/// Adds or replaces a book by id in the same way as UpdateSignalContent: a malformed url
	/// changes nothing, and access = false only removes. Unlike signals, the new book is appended
	/// at the end rather than placed by priority.
	/// </summary>
	private void UpdateBook(Launcher.Models.Book bookInfo)
	{
		if (_mainWindow != null)
		{
			_mainWindow.Execute(delegate
			{
				if (Uri.IsWellFormedUriString(bookInfo.url, UriKind.Absolute))
				{
					BookViewModel book = new BookViewModel
					{
						Id = bookInfo.id,
						Header = bookInfo.name,
						Description = bookInfo.description,
						CoverUriSource = new Uri(bookInfo.image),
						NavigateUrl = new Uri(bookInfo.url)
					};
					System.Collections.ObjectModel.ObservableCollection<BookViewModel> books = _mainWindow.Books;
					System.Collections.ObjectModel.ObservableCollection<BookViewModel> value = books;
					// This is the same null-guarded lookup as books?.FirstOrDefault, done through
					// a second local.
					BookViewModel bookViewModel = ((value != null) ? value.FirstOrDefault((BookViewModel x) => x.Id == bookInfo.id) : null);
					if (bookViewModel != null)
					{
						books.Remove(bookViewModel);
					}
					if (bookInfo.access)
					{
						// DefaultContent placeholder books are dropped once a real book with
						// access arrives. The list is copied first so books is not modified during
						// enumeration.
						books?.Where((BookViewModel x) => x.DefaultContent).ToList().ForEach(delegate(BookViewModel x)
						{
							books.Remove(x);
						});
						books?.Add(book);
					}
					if (books?.Count == 0)
					{
						ContentService.ResetBooks();
					}
				}
			});
		}
	}

	/// <summary>
	/// Removes the first book with bookInfo.id and calls ResetBooks when the collection ends up
	/// empty.
	/// </summary>
	private void RemoveBook(Launcher.Models.Book bookInfo)
	{
		if (_mainWindow != null)
		{
			_mainWindow.Execute(delegate
			{
				System.Collections.ObjectModel.ObservableCollection<BookViewModel> books = _mainWindow.Books;
				BookViewModel bookViewModel = books?.FirstOrDefault((BookViewModel x) => x.Id == bookInfo.id);
				if (bookViewModel != null)
				{
					books.Remove(bookViewModel);
				}
				if (books?.Count == 0)
				{
					ContentService.ResetBooks();
				}
			});
		}
	}

	/// <summary>
	/// Broadcast banners use VideoId as their Id and have no BannerId, so RemoveBanner, which
	/// matches on BannerId, never finds them. They are added only to the window's view models, not
	/// to ContentService's entity list.
	/// </summary>
	private void AddBroadcastBanner(BroadcastBannerEntity broadcast)
	{
		if (_mainWindow != null)
		{
			_mainWindow.Execute(delegate
			{
				BannerViewModel banner = new BannerViewModel
				{
					Url = new Uri(broadcast.Url),
					UriSource = new Uri(broadcast.Image),
					Id = broadcast.VideoId,
					DefaultContent = false
				};
				_mainWindow.Banners.Add(banner);
			});
		}
	}

	/// <summary>
	/// Looks up the broadcast id in both the view models and ContentService's entity list, removing
	/// at most one entry from each.
	/// </summary>
	private void RemoveBroadcastBanner(string broadcastId)
	{
		_mainWindow.Execute(delegate
		{
			// An entry matches only when its Id is non-empty, lacks the "static_banner" prefix and
			// equals broadcastId. For example, a broadcastId of "static_banner_x" matches nothing.
			BannerViewModel bannerViewModel = _mainWindow.Banners.FirstOrDefault((BannerViewModel x) => !string.IsNullOrEmpty(x.Id) && !x.Id.StartsWith("static_banner") && x.Id == broadcastId);
			if (bannerViewModel != null)
			{
				_mainWindow.Banners.Remove(bannerViewModel);
			}
			// BannerContent.Banner is dereferenced without ?. here, so it must be non-null when
			// this delegate runs.
			BannerEntity bannerEntity = ContentService.BannerContent.Banner.FirstOrDefault((BannerEntity x) => !string.IsNullOrEmpty(x.Id) && !x.Id.StartsWith("static_banner") && x.Id == broadcastId);
			if (bannerEntity != null)
			{
				ContentService.BannerContent.Banner.Remove(bannerEntity);
			}
		});
	}

	/// <summary>
	/// Rebuilds banners and footer buttons from ContentService's entities for the chosen theme,
	/// then switches each referral program view model's theme. Light always uses Image; Dark uses
	/// AlternativeImage when it is non-empty, else Image. Any other ThemeName value changes
	/// nothing.
	/// </summary>
	private void ApplyTheme(ThemeName theme)
	{
		// The list references are read on the calling thread, and their contents are read when the
		// delegate runs.
		List<BannerEntity> banners = ContentService.BannerContent.Banner;
		List<FooterButtonEntity> footers = ContentService.FooterContent.FooterButtons;
		switch (theme)
		{
		case ThemeName.Light:
			_mainWindow.Execute(delegate
			{
				// Banners and FooterButtons are cleared in place, so the carousel bound to Banners
				// keeps seeing changes.
				_mainWindow.Banners.Clear();
				foreach (BannerEntity banner in banners)
				{
					BannerViewModel item = new BannerViewModel
					{
						Id = banner.Id,
						Url = new Uri(banner.Url),
						UriSource = new Uri(banner.Image),
						BannerId = banner.BannerId,
						DefaultContent = banner.DefaultContent
					};
					_mainWindow.Banners.Add(item);
				}
				_mainWindow.FooterButtons.Clear();
				foreach (FooterButtonEntity footer in footers)
				{
					FooterButtonViewModel item2 = new FooterButtonViewModel
					{
						Id = footer.Id,
						Priority = footer.Priority,
						Url = new Uri(footer.Url),
						UriSource = new Uri(footer.Image),
						ToolTip = footer.Title,
						DefaultContent = footer.DefaultContent
					};
					_mainWindow.FooterButtons.Add(item2);
				}
				// Referral programs are not rebuilt; each existing view model switches its own
				// theme in place.
				foreach (ReferralProgramViewModel item3 in _mainWindow.AvailableReferralProgramsContent)
				{
					item3.SetLightTheme();
				}
			});
			break;
		case ThemeName.Dark:
			_mainWindow.Execute(delegate
			{
				_mainWindow.Banners.Clear();
				foreach (BannerEntity banner in banners)
				{
					BannerViewModel item = new BannerViewModel
					{
						Id = banner.Id,
						Url = new Uri(banner.Url),
						BannerId = banner.BannerId,
						DefaultContent = banner.DefaultContent
					};
					if (string.IsNullOrEmpty(banner.AlternativeImage))
					{
						item.UriSource = new Uri(banner.Image);
					}
					else
					{
						item.UriSource = new Uri(banner.AlternativeImage);
					}
					_mainWindow.Banners.Add(item);
				}
				_mainWindow.FooterButtons.Clear();
				foreach (FooterButtonEntity footer in footers)
				{
					FooterButtonViewModel item2 = new FooterButtonViewModel
					{
						Id = footer.Id,
						Priority = footer.Priority,
						Url = new Uri(footer.Url),
						ToolTip = footer.Title,
						DefaultContent = footer.DefaultContent
					};
					if (string.IsNullOrEmpty(footer.AlternativeImage))
					{
						item2.UriSource = new Uri(footer.Image);
					}
					else
					{
						item2.UriSource = new Uri(footer.AlternativeImage);
					}
					_mainWindow.FooterButtons.Add(item2);
				}
				foreach (ReferralProgramViewModel item3 in _mainWindow.AvailableReferralProgramsContent)
				{
					item3.SetDarkTheme();
				}
			});
			break;
		}
	}

	/// <summary>
	/// Rebuilds one window collection from the ContentService entity list named by contentName. It
	/// is used both as the ContentUpdated handler and as the callback for InitializeAsync; names
	/// not listed here are ignored.
	/// </summary>
	private void LoadContent(string contentName)
	{
		switch (contentName)
		{
		case "CommunityContent":
		{
			List<CmmBlockEntity> blocks3 = ContentService.CommunityContent.Blocks;
			ResourceDictionary resourceDictionary3 = new ResourceDictionary
			{
				Source = new Uri(Settings.Default.Launcher_IconsResource_Path)
			};
			// ClearCommunity runs on the calling thread, outside Execute. Each block then gets its
			// own Execute call, and ReCal_CmmBlockButtons runs after every single add.
			_mainWindow.ClearCommunity();
			{
				foreach (CmmBlockEntity item4 in blocks3)
				{
					_mainWindow.Execute(delegate
					{
						CmmBlockViewModel item3 = new CmmBlockViewModel
						{
							Id = item4.Id,
							Priority = item4.Priority,
							Category = item4.Category,
							CmmBtnsEntities = item4.CmmBtnsEntities,
							ImageUrl = item4.Image,
							DefaultContent = item4.DefaultContent
						};
						_mainWindow.AvailableCmmContent.Add(item3);
						_mainWindow.ReCal_CmmBlockButtons();
					});
				}
				break;
			}
		}
		case "SignalsContent":
		{
			// Unlike the other cases, this one does not clear AvailableSignalsContent first;
			// existing blocks stay and the loaded blocks are merged in.
			List<SignalBlockEntity> signalBlocks = ContentService.SignalsContent.Blocks;
			_mainWindow.Execute(delegate
			{
				foreach (SignalBlockEntity item in signalBlocks)
				{
					SignalBlockViewModel signalBlockViewModel = new SignalBlockViewModel
					{
						Id = item.Id,
						Priority = item.Priority,
						Header = item.Header,
						Body = item.Body,
						ButtonText = item.ButtonText,
						Url = TryParseUrl(item.Url),
						DefaultContent = item.DefaultContent
					};
					ObservableCollectionNoReset<SignalBlockViewModel> availableSignalsContent = _mainWindow.AvailableSignalsContent;
					// Each loaded block removes at most one DefaultContent entry. For example,
					// with one placeholder and two loaded blocks, the first iteration removes the
					// placeholder and the second finds none.
					SignalBlockViewModel signalBlockViewModel2 = availableSignalsContent?.FirstOrDefault((SignalBlockViewModel x) => x.DefaultContent);
					if (signalBlockViewModel2 != null)
					{
						availableSignalsContent.Remove(signalBlockViewModel2);
					}
					// Insertion uses the same descending-priority rule as UpdateSignalContent, so
					// equal priorities go after existing ones.
					SignalBlockViewModel signalBlockViewModel3 = availableSignalsContent?.FirstOrDefault((SignalBlockViewModel x) => x.Priority < item.Priority);
					if (signalBlockViewModel3 == null)
					{
						availableSignalsContent?.Add(signalBlockViewModel);
					}
					else
					{
						int index = availableSignalsContent.IndexOf(signalBlockViewModel3);
						availableSignalsContent.Insert(index, signalBlockViewModel);
					}
				}
			});
			break;
		}
		case "ReferralProgramsContent":
		{
			// The referral list is cleared and rebuilt inside one Execute call. Access is read per
			// category from LauncherService.Instance when each view model is built.
			List<ReferralBlockEntity> programs = ContentService.ReferralProgramsContent.ReferralPrograms;
			ResourceDictionary resourceDictionary = new ResourceDictionary
			{
				Source = new Uri(Settings.Default.Launcher_IconsResource_Path)
			};
			_mainWindow.Execute(delegate
			{
				_mainWindow.ClearReferralPrograms();
				foreach (ReferralBlockEntity item in programs)
				{
					ReferralProgramViewModel referralProgramViewModel = new ReferralProgramViewModel
					{
						Id = item.Id,
						Priority = item.Prioruty,
						Category = item.Category,
						Text = item.Text,
						Url = item.Url,
						LightImageUrl = item.Image,
						DarkImageUrl = item.ImageAlt ?? item.Image,
						Access = LauncherService.Instance.HasSpecialProductAccess(item.Category),
						DefaultContent = item.DefaultContent
					};
					// Only the FSBOT and FSAutomation categories get icon and background brushes
					// and margins from the icons resource dictionary; every other category keeps
					// the view model's defaults.
					if (!(item.Category == "FSBOT"))
					{
						if (item.Category == "FSAutomation")
						{
							referralProgramViewModel.HeaderFont = (System.Windows.Media.Brush)resourceDictionary["PromoFSAutomationIcon"];
							referralProgramViewModel.HeaderMargin = new System.Windows.Thickness(25.0, 0.0, 0.0, 0.0);
							referralProgramViewModel.BackgroundUriSource = (System.Windows.Media.Brush)resourceDictionary["BackgroundReferralFSAutomation"];
							referralProgramViewModel.BackgroundMargin = new System.Windows.Thickness(-75.0, 0.0, 0.0, 0.0);
						}
					}
					else
					{
						referralProgramViewModel.HeaderFont = (System.Windows.Media.Brush)resourceDictionary["PromoFSBOTIcon"];
						referralProgramViewModel.HeaderMargin = new System.Windows.Thickness(50.0, 0.0, 0.0, 0.0);
						referralProgramViewModel.BackgroundUriSource = (System.Windows.Media.Brush)resourceDictionary["BackgroundReferralFSBOTCatch"];
						referralProgramViewModel.BackgroundMargin = new System.Windows.Thickness(-110.0, 0.0, 0.0, 0.0);
					}
					// Opening a site and copying text go through these delegates, so the view
					// model calls HyperlinkHelper and Clipboard without referring to them itself.
					referralProgramViewModel.OpenSite = HyperlinkHelper.StartUriProccess;
					referralProgramViewModel.CopyText = Clipboard.SetText;
					_mainWindow.AvailableReferralProgramsContent.Add(referralProgramViewModel);
				}
			});
			break;
		}
		case "CourseContent":
		{
			List<CourseBlockEntity> courseBlocks = ContentService.CourseContent.Blocks;
			_mainWindow.Execute(delegate
			{
				_mainWindow.ClearCourses();
				foreach (CourseBlockEntity item in courseBlocks)
				{
					CourseBlockViewModel courseBlockViewModel = new CourseBlockViewModel
					{
						Id = item.Id,
						Priority = item.Priority,
						Header = item.Header,
						Body = item.Body,
						ButtonText = item.ButtonText,
						Url = TryParseUrl(item.Url),
						DefaultContent = item.DefaultContent
					};
					_mainWindow.AvailableCourseContent.Add(courseBlockViewModel);
				}
			});
			break;
		}
		case "BannerContent":
		{
			List<BannerEntity> banners = ContentService.BannerContent.Banner;
			_mainWindow.Execute(delegate
			{
				_mainWindow.Banners.Clear();
				foreach (BannerEntity banner in banners)
				{
					BannerViewModel item2 = new BannerViewModel
					{
						Id = banner.Id,
						Url = new Uri(banner.Url),
						BannerId = banner.BannerId,
						DefaultContent = banner.DefaultContent
					};
					if (string.IsNullOrEmpty(banner.AlternativeImage))
					{
						item2.UriSource = new Uri(banner.Image);
					}
					else
					{
						item2.UriSource = new Uri(banner.AlternativeImage);
					}
					_mainWindow.Banners.Add(item2);
				}
			});
			break;
		}
		case "FooterContent":
		{
			List<FooterButtonEntity> footers = ContentService.FooterContent.FooterButtons;
			_mainWindow.Execute(delegate
			{
				_mainWindow.FooterButtons.Clear();
				foreach (FooterButtonEntity footer in footers)
				{
					FooterButtonViewModel item2 = new FooterButtonViewModel
					{
						Id = footer.Id,
						Priority = footer.Priority,
						Url = new Uri(footer.Url),
						ToolTip = footer.Title,
						DefaultContent = footer.DefaultContent
					};
					if (string.IsNullOrEmpty(footer.AlternativeImage))
					{
						item2.UriSource = new Uri(footer.Image);
					}
					else
					{
						item2.UriSource = new Uri(footer.AlternativeImage);
					}
					_mainWindow.FooterButtons.Add(item2);
				}
			});
			break;
		}
		case "ExchangeContent":
		{
			List<ExchangeEntity> exchanges = ContentService.ExchangeContent.Exchanges;
			_mainWindow.Execute(delegate
			{
				_mainWindow.Exchanges.Clear();
				foreach (ExchangeEntity item in exchanges)
				{
					ExchangeViewModel item2 = new ExchangeViewModel
					{
						Id = item.Id,
						Priority = item.Priority,
						DefaultContent = item.DefaultContent,
						Name = item.Name,
						Url = TryParseUrl(item.Url)
					};
					_mainWindow.Exchanges.Add(item2);
				}
			});
			break;
		}
		case "RealTimeSignalsContent":
		{
			// Sorting by Created before the rebuild puts RealTimeSignals in oldest-first order.
			List<RealTimeSignalEntity> signals = ContentService.RealTimeSignalsContent.Signals.OrderBy((RealTimeSignalEntity x) => x.Created).ToList();
			_mainWindow.Execute(delegate
			{
				_mainWindow.RealTimeSignals.Clear();
				foreach (RealTimeSignalEntity item in signals)
				{
					RealTimeSignalViewModel item2 = new RealTimeSignalViewModel
					{
						Uri = TryParseUrl(item.Url),
						Symbol = item.Symbol,
						Created = item.Created,
						IsUpSide = item.Side != SignalSide.@short
					};
					_mainWindow.RealTimeSignals.Add(item2);
				}
			});
			break;
		}
		case "BooksContent":
		{
			// Books are cleared and rebuilt from BookEntity. CoverUriSource and NavigateUrl go
			// through new Uri, not TryParseUrl, so a malformed entry throws inside the delegate.
			List<BookEntity> books = ContentService.BooksContent.Books;
			_mainWindow.Execute(delegate
			{
				if (!(_mainWindow.Books.Count < 0))
				{
					_mainWindow.Books.Clear();
					{
						foreach (BookEntity item in books)
						{
							BookViewModel item2 = new BookViewModel
							{
								Id = item.Id,
								Header = item.Header,
								Description = item.Description,
								CoverUriSource = new Uri(item.CoverUriSource),
								NavigateUrl = new Uri(item.NavigateUrl),
								DefaultContent = item.DefaultContent
							};
							_mainWindow.Books.Add(item2);
						}
						return;
					}
				}
			});
			break;
		}
		}
	}

	/// <summary>
	/// Returns null instead of throwing when the Uri constructor fails on null, relative or
	/// malformed input; for example, "abc" gives null. This lets one bad entry leave a view model
	/// without a Url rather than stop the whole rebuild.
	/// </summary>
	internal Uri TryParseUrl(string urlString)
	{
		try
		{
			return new Uri(urlString);
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Arms Stop (and so the window's Closing), shows the window, then loads the content and
	/// checks for an update off the UI thread; each reports back through its own events.
	/// </summary>
	internal void Start()
	{
		_started = true;
		DebugLog("Start");
		_mainWindow.Show();
		// All handlers are attached before InitializeAsync starts on its task, so events raised
		// during initialization already have subscribers.
		ContentService.ContentUpdated += LoadContent;
		ContentService.SignalAdded += DisplayNews;
		ContentService.ReferralProgramUpdated += DisplayReferralProgram;
		ContentService.ReferralProgramRemoved += HideReferralProgram;
		ContentService.CourseContentUpdated += EventControll_ContentButtonReceived;
		ContentService.CourseContentRemoved += EventControll_ContentButtonDeleted;
		ContentService.ExchangeUpdated += EventControll_ExchangeButtonReceived;
		ContentService.ExchangeRemoved += EventControll_ExchangeButtonDeleted;
		ContentService.CommunityBlockUpdated += EventControll_CommunityBlockReceived;
		ContentService.CommunityBlockRemoved += EventControll_CommunityBlockDeleted;
		ContentService.CommunityContentUpdated += EventControll_CommunityBlockContentModified;
		ContentService.CommunityContentRemoved += EventControll_CommunityButtonDeleted;
		ContentService.FooterButtonUpdated += EventControll_FooterButtonReceived;
		ContentService.FooterButtonRemoved += RemoveFooterButton;
		ContentService.SignalContentUpdated += UpdateSignalContent;
		ContentService.SignalContentRemoved += RemoveSignalContent;
		ContentService.BannerUpdated += UpdateStaticBanner;
		ContentService.BannerRemoved += RemoveBanner;
		ContentService.BroadcastStarted += AddBroadcastBanner;
		ContentService.BroadcastEnded += RemoveBroadcastBanner;
		ContentService.BookUpdated += UpdateBook;
		ContentService.BookRemoved += RemoveBook;
		System.Threading.Tasks.Task.Run(() => ContentService.InitializeAsync(LoadContent));
		System.Threading.Tasks.Task.Run(() => _updateService.CheckUpdate());
	}

	/// <summary>
	/// The _started guard makes only the first call after Start take effect; later calls return at
	/// once. Shutdown failures, including a null Application.Current, are logged and not rethrown.
	/// </summary>
	internal void Stop()
	{
		if (!_started)
		{
			return;
		}
		_started = false;
		DebugLog("Stop");
		try
		{
			Application.Current.Shutdown();
		}
		catch (Exception ex)
		{
			DebugLog(ex.ToString());
		}
	}

	/// <summary>
	/// Calls CheckUpdate on this thread and then waits up to timeoutMs for UpdateInfoReceived. It
	/// returns true only if that event fired; if the event fires during CheckUpdate itself, WaitOne
	/// returns at once. A timeoutMs of -1 waits without limit, and 0 does not wait.
	/// </summary>
	private bool WaitForUpdateInfo(IUpdateService updateService, int timeoutMs)
	{
		bool success = false;
		using ManualResetEvent check_waiter = new ManualResetEvent(initialState: false);
		Action<UpdateInfo> receiver = delegate
		{
			success = true;
			check_waiter.Set();
		};
		// The receiver is attached before CheckUpdate so an event raised synchronously is still
		// seen. It is detached before the event object is disposed, so a late raise cannot reach
		// the disposed event.
		updateService.UpdateInfoReceived += receiver;
		try
		{
			check_waiter.Reset();
			updateService.CheckUpdate();
			check_waiter.WaitOne(timeoutMs);
		}
		catch (Exception ex)
		{
			check_waiter.Set();
			DebugLog(ex.ToString());
		}
		updateService.UpdateInfoReceived -= receiver;
		return success;
	}

	/// <summary>
	/// Starts the file with the shell in its own folder and returns the running Process.
	/// EnableRaisingEvents must be set for Exited to fire. The handler is attached before Start so
	/// a fast exit is not missed, and failures from Start propagate to the caller.
	/// </summary>
	private Process StartProcess(string initFilePath, string arguments, EventHandler exitHandler)
	{
		ProcessStartInfo startInfo = new ProcessStartInfo
		{
			CreateNoWindow = false,
			UseShellExecute = true,
			WorkingDirectory = Path.GetDirectoryName(initFilePath),
			FileName = Path.GetFileName(initFilePath),
			WindowStyle = ProcessWindowStyle.Normal,
			Arguments = arguments
		};
		Process process = new Process
		{
			StartInfo = startInfo,
			EnableRaisingEvents = true
		};
		process.Exited += exitHandler;
		process.Start();
		return process;
	}

	/// <summary>
	/// Opens the folder of an existing file in the shell, preferring the subdirName subfolder when
	/// that subfolder exists. For example, a filePath of C:\App\run.exe with subdirName "logs"
	/// opens C:\App\logs if it exists, otherwise C:\App. It returns true only when a folder was
	/// opened.
	/// </summary>
	private bool TryOpenFileLocation(string filePath, string subdirName = null)
	{
		bool flag = false;
		try
		{
			if (File.Exists(filePath))
			{
				string text = Path.GetDirectoryName(filePath);
				// Without subdirName this path stays empty, which Directory.Exists rejects, so the
				// file's own folder is used.
				string text2 = string.Empty;
				if (!string.IsNullOrEmpty(subdirName))
				{
					text2 = text + "\\" + subdirName;
				}
				if (Directory.Exists(text2))
				{
					Process.Start(new ProcessStartInfo(text2) { UseShellExecute = true });
					// flag is set only after Process.Start returns, so a start that throws is
					// logged and leaves the result false.
					flag = true;
				}
				else if (Directory.Exists(text))
				{
					Process.Start(new ProcessStartInfo(text) { UseShellExecute = true });
					flag = true;
				}
			}
		}
		catch (Exception ex)
		{
			DebugLog(ex.ToString());
		}
		// Every false result, whether from a missing file, a missing folder or an exception, is
		// logged with both inputs.
		if (!flag)
		{
			DebugLog("TryOpenFileLocation: Failed - Path=" + filePath + "; SubdirName=" + subdirName);
		}
		return flag;
	}
}
