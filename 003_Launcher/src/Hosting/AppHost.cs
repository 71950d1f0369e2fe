/*
 * Holds the state of the application host, which acts as both flow controller and overlay
 * provider: two local storages, the shared settings, update, error and launch services, the main
 * window, the overlay manager, sub-app and migration fields and the set of launches in progress,
 * plus read-only accessors and the FlowChanged event.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Launcher;
using Launcher.AlphaBetaController;
using Launcher.Service;
using Launcher.Service.Log;
using Launcher.UI;
using Launcher.Updater;
using Launcher.Migration;
using Launcher.SubApps;
using LaunchSettings = Launcher.Properties.Settings;
using OverlaySystem;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;

internal partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
{
	private readonly LocalStorage _primaryStorage;

	/// <summary>
	/// Refers to the shared LaunchSettings.Default instance rather than creating a separate
	/// settings object.
	/// </summary>
	internal readonly LaunchSettings Settings = LaunchSettings.Default;

	private readonly LocalStorage _secondaryStorage;

	private MainWindow _mainWindow;

	private OverlayManager _overlayManager;

	internal readonly UpdateService _updateService;

	internal readonly ErrorHelperCore _errorHelper;

	internal readonly GameLauncher _gameLauncher;

	/// <summary>
	/// Static, so a single log is shared by every instance of this class.
	/// </summary>
	private static ILog _log;

	private bool _started;

	public SpecialVersionDownloader SpecialVersionDownloader;

	private OnOverlaysClosedHandler _overlaysClosed;

	/// <summary>
	/// CScalp and BeldaRex tiles, the CScalp migration and the file downloader, made in the constructor.
	/// </summary>
	private SubApp GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB;

	private SubApp MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG;

	private CoreMigrationUpdater FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP;

	private ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF CCPJPNMLHOHGEMEMNBOMNGKOJEOCHADICLAJ;

	/// <summary>
	/// Sub-apps whose launch is under way; LaunchSubApp adds and removes them.
	/// </summary>
	private readonly HashSet<SubApp> _launchingApps = new HashSet<SubApp>();

	/// <summary>
	/// Exposes the readonly field, so the value can only have been set by an initializer or
	/// constructor.
	/// </summary>
	public ErrorHelperCore ErrorHelper => _errorHelper;

	/// <summary>
	/// Exposes the concrete update service through the IUpdateService interface only.
	/// </summary>
	public IUpdateService UpdateService => _updateService;

	public event FlowChangedHandler FlowChanged;
}
