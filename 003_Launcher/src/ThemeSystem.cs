/*
 * Holds a shared set of named WPF SolidColorBrush values for bindings to read, and swaps the whole
 * set between a dark palette and a light one. A caller runs LoadDarkTheme or LoadWhiteTheme. Each
 * of these assigns every brush property through its setter, and each setter freezes the brush,
 * stores it in its backing field and raises PropertyChanged for that name through
 * OnPropertyChanged. Only after the last brush is stored does the load method raise OnThemeChanged
 * with the matching ThemeName, so listeners to that event see a complete palette. Until a load
 * method has run on an instance, every brush getter on it returns null.
 */
using System.ComponentModel;
using System.Windows.Media;
using Launcher.Service;

namespace Launcher;

/// <summary>
/// Implements INotifyPropertyChanged so that a WPF binding to any brush property reads it again
/// when its setter runs. No constructor is declared, so a new instance picks no theme and leaves
/// every field null.
/// </summary>
public class ThemeSystem : INotifyPropertyChanged
{
    /// <summary>
    /// Shared instance, created when the type is initialised. This is a writable static field, so
    /// assigning it gives a fresh instance with null brushes and no subscribers, while handlers
    /// attached to the previous object stay on that object.
    /// </summary>
    public static ThemeSystem Base = new();
    
    /// <summary>
    /// Handler shape for OnThemeChanged. It receives only which palette was loaded, not the
    /// brushes, which listeners read back from the properties.
    /// </summary>
    public delegate void OnThemeChangedHandler(ThemeName theme);
    
    /// <summary>
    /// Raised once per load call, after all brush properties have been reassigned. It has no
    /// nullable annotation, but it is null while no handler is attached, which is why the load
    /// methods invoke it with the null-conditional operator.
    /// </summary>
    public event OnThemeChangedHandler OnThemeChanged;
    
    /// <summary>
    /// Assigns each brush in turn. Each assignment raises its own PropertyChanged, so bindings
    /// update one by one, and for a short time the interface mixes old and new colours.
    /// </summary>
    public void LoadDarkTheme()
    {
        // Each line builds a new brush and passes it through the property setter, which freezes
        // it. A frozen brush cannot be changed, so switching themes replaces brush objects instead
        // of recolouring existing ones, and that replacement is what bindings are told about. Two
        // properties given the same hex value, such as BlueBase_3 and BlueBase_4 here, still get
        // separate brush objects, because each line starts from its own new SolidColorBrush.
        BlueBase_1 = new SolidColorBrush().FromHex(0x232229);
        BlueBase_2 = new SolidColorBrush().FromHex(0x2A292E);
        BlueBase_3 = new SolidColorBrush().FromHex(0x33333C);
        BlueBase_4 = new SolidColorBrush().FromHex(0x33333C);
        BlueBase_5 = new SolidColorBrush().FromHex(0x312E35);
        BlueBase_6 = new SolidColorBrush().FromHex(0x369FFF);
        BlueBase_7 = new SolidColorBrush().FromHex(0x28272F);
        BlueBase_8 = new SolidColorBrush().FromHex(0x0B0A0D);
        BlueBase_10 = new SolidColorBrush().FromHex(0x000000); 
        BlueBase_11 = new SolidColorBrush().FromHex(0x33333C);
        BlueBase_12 = new SolidColorBrush().FromHex(0x4AA8FF);
        BlueBase_13 = new SolidColorBrush().FromHex(0x1B1B20);

        FooterBlueBase_1 = new SolidColorBrush().FromHex(0xADC6FF); 
        FooterBlueBase_2 = new SolidColorBrush().FromHex(0x7B9AFF); 
        FooterBlueBase_3 = new SolidColorBrush().FromHex(0x5270D0);

        Foreground_1 = new SolidColorBrush().FromHex(0xFFFFFF);
        Foreground_2 = new SolidColorBrush().FromHex(0x959595); 
        Foreground_3 = new SolidColorBrush().FromHex(0xFFFFFF); 

        BaseGray_1 = new SolidColorBrush().FromHex(0x222025);
        BaseGray_2 = new SolidColorBrush().FromHex(0x4C4A4F);

        Background_1 = new SolidColorBrush().FromHex(0x1B1B20);
        Background_2 = new SolidColorBrush().FromHex(0x28272F);
        // Background_3 is the only property in this method that uses the two-argument FromHex
        // call. The second argument is passed to that helper as it stands.
        Background_3 = new SolidColorBrush().FromHex(0x212121, 0x99);
        Background_4 = new SolidColorBrush().FromHex(0x19181F);
        ShadowColor_1 = new SolidColorBrush().FromHex(0x000000);  
        PopUpBackground_1 = new SolidColorBrush().FromHex(0x1E1A23);

        BaseProgressBar = new SolidColorBrush().FromHex(0x2E2C3A);

        BaseGreen_1 = new SolidColorBrush().FromHex(0x77BF00);
        BaseGreen_2 = new SolidColorBrush().FromHex(0xFFCC00);
        BaseGreen_3 = new SolidColorBrush().FromHex(0x5C9303);
        BaseGreen_4 = new SolidColorBrush().FromHex(0x457000);

        BaseRed_1 = new SolidColorBrush().FromHex(0xE20000); 
        BaseRed_2 = new SolidColorBrush().FromHex(0xCC3333); 
        BaseRed_3 = new SolidColorBrush().FromHex(0x6F0B0B); 

        BaseAdditive_1 = new SolidColorBrush().FromHex(0x33333C);
        BaseDisabled = new SolidColorBrush().FromHex(0x333136);

        BackgroundOverlay = new SolidColorBrush().FromHex(0x19181F); 
        ForegroundOverlay = new SolidColorBrush().FromHex(0xFFFFFF);
        BackgroundButton = new SolidColorBrush().FromHex(0x28272F);
        BackgroundHover = new SolidColorBrush().FromHex(0x312E35);
        BackgroundPressed = new SolidColorBrush().FromHex(0x000000);
        
        ExchangeHuobiBlue_1 = new SolidColorBrush().FromHex(0x008CD6);
        ExchangeHuobiBlue_2 = new SolidColorBrush().FromHex(0xF0F1F4);
        ExchangeHuobiBase = new SolidColorBrush().FromHex(0xF0F1F4);
        ExchangePhemexBase = new SolidColorBrush().FromHex(0xFFFFFF);
        ExchangeOkxBase = new SolidColorBrush().FromHex(0xFFFFFF);
        
        // Runs only after all the brush setters above have completed, so a handler that reads any
        // property gets the dark palette. PropertyChanged handlers run synchronously inside each
        // setter, so if one of them throws, this line is never reached and the instance keeps a
        // mix of both palettes.
        OnThemeChanged?.Invoke(ThemeName.Dark);
    }

    /// <summary>
    /// Same order and same rules as LoadDarkTheme.
    /// </summary>
    public void LoadWhiteTheme()
    {
        // Assigns the same set of properties as the dark method. Switching in either direction
        // therefore overwrites every brush, and nothing from the previous theme remains once the
        // method returns.
        BlueBase_1 = new SolidColorBrush().FromHex(0xDCE6FF);
        BlueBase_2 = new SolidColorBrush().FromHex(0xC2D4FF);
        // Brushes.Transparent is supplied by WPF already frozen, so the setter's IsFrozen check
        // skips Freeze for it.
        BlueBase_3 = Brushes.Transparent;
        BlueBase_4 = new SolidColorBrush().FromHex(0xBBCBFF);
        BlueBase_5 = new SolidColorBrush().FromHex(0xAEC1FF);
        BlueBase_6 = new SolidColorBrush().FromHex(0x369FFF); 
        BlueBase_7 = new SolidColorBrush().FromHex(0x7B9AFF);
        BlueBase_8 = new SolidColorBrush().FromHex(0x5B78D9);
        BlueBase_10 = new SolidColorBrush().FromHex(0x6A7DBB);
        BlueBase_11 = new SolidColorBrush().FromHex(0xEAEFFF);
        BlueBase_12 = new SolidColorBrush().FromHex(0x3397F5);
        BlueBase_13 = new SolidColorBrush().FromHex(0xD5DFFF);

        // These three footer values are the same as in the dark theme. The setters never compare
        // old and new values, so a theme switch still replaces these brushes and raises
        // PropertyChanged for them even though the value passed to FromHex does not change.
        FooterBlueBase_1 = new SolidColorBrush().FromHex(0xADC6FF);
        FooterBlueBase_2 = new SolidColorBrush().FromHex(0x7B9AFF);
        FooterBlueBase_3 = new SolidColorBrush().FromHex(0x5270D0);
        
        Foreground_1 = new SolidColorBrush().FromHex(0x000000);
        Foreground_2 = new SolidColorBrush().FromHex(0x959595); 
        Foreground_3 = new SolidColorBrush().FromHex(0xFFFFFF);

        BaseGray_1 = new SolidColorBrush().FromHex(0xE0E0E0);
        BaseGray_2 = new SolidColorBrush().FromHex(0xCFCFCF);
        
        Background_1 = new SolidColorBrush().FromHex(0xFFFFFF);
        Background_2 = new SolidColorBrush().FromHex(0xEFEFEF);
        // As in the dark method, Background_3 alone takes a second argument to FromHex.
        Background_3 = new SolidColorBrush().FromHex(0x000000, 0x66);
        Background_4 = new SolidColorBrush().FromHex(0xFFFFFF);
        ShadowColor_1 = new SolidColorBrush().FromHex(0x000000); 
        PopUpBackground_1 = new SolidColorBrush().FromHex(0xFFFFFF);

        BaseProgressBar = new SolidColorBrush().FromHex(0x7B9AFF);

        BaseGreen_1 = new SolidColorBrush().FromHex(0x77BF00);
        BaseGreen_2 = new SolidColorBrush().FromHex(0xFFCC00);
        BaseGreen_3 = new SolidColorBrush().FromHex(0x5C9303);
        BaseGreen_4 = new SolidColorBrush().FromHex(0x457000);

        BaseRed_1 = new SolidColorBrush().FromHex(0xE20000);
        BaseRed_2 = new SolidColorBrush().FromHex(0xCC3333);
        BaseRed_3 = new SolidColorBrush().FromHex(0xFEADAD);

        // BaseAdditive_1 is the second property, after BlueBase_3, that this method fills with the
        // pre-frozen Brushes.Transparent instead of a FromHex result.
        BaseAdditive_1 = Brushes.Transparent;
        BaseDisabled = new SolidColorBrush().FromHex(0xD8D8D8);

        BackgroundOverlay = new SolidColorBrush().FromHex(0xFFFFFF); 
        ForegroundOverlay = new SolidColorBrush().FromHex(0x000000);
        BackgroundButton = new SolidColorBrush().FromHex(0x7B9AFF);
        BackgroundHover = new SolidColorBrush().FromHex(0xAEC1FF);
        BackgroundPressed = new SolidColorBrush().FromHex(0x6A7DBB);
        
        ExchangeHuobiBlue_1 = new SolidColorBrush().FromHex(0x008CD6);
        ExchangeHuobiBlue_2 = new SolidColorBrush().FromHex(0x21A8E0);
        ExchangeHuobiBase = new SolidColorBrush().FromHex(0x1D2143);
        ExchangePhemexBase = new SolidColorBrush().FromHex(0x0B58D9); 
        ExchangeOkxBase = new SolidColorBrush().FromHex(0x000000); 
        
        // Reports ThemeName.Light, not a member named after White, so listeners that compare
        // against ThemeName should expect Light from this method.
        OnThemeChanged?.Invoke(ThemeName.Light);
    }
    
    /// <summary>
    /// Backing field for BlueBase_1. Every brush property below repeats this pattern: a private
    /// field, a getter that returns it, and a setter that freezes the brush, stores it and then
    /// notifies.
    /// </summary>
    private SolidColorBrush _blueBase_1;
    public SolidColorBrush BlueBase_1
    {
        get => _blueBase_1;
        set
        {
            // Reading IsFrozen on a null value throws NullReferenceException. This setter, like
            // every brush setter here, therefore accepts only a non-null brush, and assigning null
            // fails before the field changes and before any notification is sent.
            if (!value.IsFrozen)
            {
                // Freezing makes the brush unmodifiable and lets WPF share it across threads.
                // Freeze throws InvalidOperationException if the brush cannot be frozen, for
                // example when its Color is data-bound or animated, and in that case the field is
                // also left unchanged.
                value.Freeze();
            }

            // The field is written before OnPropertyChanged runs, so a handler that reads
            // BlueBase_1 during the notification already sees the new brush. If these two lines
            // were reversed, listeners would be given the old brush.
            _blueBase_1 = value;
            OnPropertyChanged(nameof(BlueBase_1));
        }
    }

    private SolidColorBrush _blueBase_2;
    public SolidColorBrush BlueBase_2
    {
        get => _blueBase_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_2 = value;
            OnPropertyChanged(nameof(BlueBase_2));
        }
    }

    private SolidColorBrush _blueBase_3;
    public SolidColorBrush BlueBase_3
    {
        get => _blueBase_3;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_3 = value;
            OnPropertyChanged(nameof(BlueBase_3));
        }
    }

    private SolidColorBrush _blueBase_4;
    public SolidColorBrush BlueBase_4
    {
        get => _blueBase_4;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_4 = value;
            OnPropertyChanged(nameof(BlueBase_4));
        }
    }

    private SolidColorBrush _blueBase_5;
    public SolidColorBrush BlueBase_5
    {
        get => _blueBase_5;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_5 = value;
            OnPropertyChanged(nameof(BlueBase_5));
        }
    }

    private SolidColorBrush _blueBase_6;
    public SolidColorBrush BlueBase_6
    {
        get => _blueBase_6;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_6 = value;
            OnPropertyChanged(nameof(BlueBase_6));
        }
    }

    private SolidColorBrush _blueBase_7;
    public SolidColorBrush BlueBase_7
    {
        get => _blueBase_7;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_7 = value;
            OnPropertyChanged(nameof(BlueBase_7));
        }
    }

    private SolidColorBrush _blueBase_8;
    public SolidColorBrush BlueBase_8
    {
        get => _blueBase_8;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_8 = value;
            OnPropertyChanged(nameof(BlueBase_8));
        }
    }

    private SolidColorBrush _blueBase_10;
    public SolidColorBrush BlueBase_10
    {
        get => _blueBase_10;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_10 = value;
            OnPropertyChanged(nameof(BlueBase_10));
        }
    }

    private SolidColorBrush _blueBase_11;
    public SolidColorBrush BlueBase_11
    {
        get => _blueBase_11;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_11 = value;
            OnPropertyChanged(nameof(BlueBase_11));
        }
    }

    private SolidColorBrush _blueBase_12;
    public SolidColorBrush BlueBase_12
    {
        get => _blueBase_12;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_12 = value;
            OnPropertyChanged(nameof(BlueBase_12));
        }
    }

    private SolidColorBrush _blueBase_13;
    public SolidColorBrush BlueBase_13
    {
        get => _blueBase_13;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _blueBase_13 = value;
            OnPropertyChanged(nameof(BlueBase_13));
        }
    }
    
    /// <summary>
    /// Foreground_1 differs between the palettes, while Foreground_2 and Foreground_3 get identical
    /// hex values in both load methods. All three are still replaced and announced on every switch.
    /// </summary>
    private SolidColorBrush _foreground_1;
    public SolidColorBrush Foreground_1
    {
        get => _foreground_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _foreground_1 = value;
            OnPropertyChanged(nameof(Foreground_1));
        }
    }

    private SolidColorBrush _foreground_2;
    public SolidColorBrush Foreground_2
    {
        get => _foreground_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _foreground_2 = value;
            OnPropertyChanged(nameof(Foreground_2));
        }
    }

    private SolidColorBrush _foreground_3;
    public SolidColorBrush Foreground_3
    {
        get => _foreground_3;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _foreground_3 = value;
            OnPropertyChanged(nameof(Foreground_3));
        }
    }

    private SolidColorBrush _baseGray_1;
    public SolidColorBrush BaseGray_1
    {
        get => _baseGray_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseGray_1 = value;
            OnPropertyChanged(nameof(BaseGray_1));
        }
    }

    private SolidColorBrush _baseGray_2;
    public SolidColorBrush BaseGray_2
    {
        get => _baseGray_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseGray_2 = value;
            OnPropertyChanged(nameof(BaseGray_2));
        }
    }
    
    /// <summary>
    /// Background_1 to Background_4 are assigned one after another in both load methods, so their
    /// notifications arrive in that order, after the grey brushes and before ShadowColor_1.
    /// </summary>
    private SolidColorBrush _background_1;
    public SolidColorBrush Background_1
    {
        get => _background_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _background_1 = value;
            OnPropertyChanged(nameof(Background_1));
        }
    }

    private SolidColorBrush _background_2;
    public SolidColorBrush Background_2
    {
        get => _background_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _background_2 = value;
            OnPropertyChanged(nameof(Background_2));
        }
    }

    private SolidColorBrush _background_3;
    public SolidColorBrush Background_3
    {
        get => _background_3;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _background_3 = value;
            OnPropertyChanged(nameof(Background_3));
        }
    }

    private SolidColorBrush _background_4;
    public SolidColorBrush Background_4
    {
        get => _background_4;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _background_4 = value;
            OnPropertyChanged(nameof(Background_4));
        }
    }
    
    /// <summary>
    /// Gets the same hex value in both load methods, so on a switch only the brush object changes,
    /// never the value passed to FromHex.
    /// </summary>
    private SolidColorBrush _shadowColor_1;
    public SolidColorBrush ShadowColor_1
    {
        get => _shadowColor_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _shadowColor_1 = value;
            OnPropertyChanged(nameof(ShadowColor_1));
        }
    }
    
    private SolidColorBrush _popUpBackground_1;
    public SolidColorBrush PopUpBackground_1
    {
        get => _popUpBackground_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _popUpBackground_1 = value;
            OnPropertyChanged(nameof(PopUpBackground_1));
        }
    }
    
    private SolidColorBrush _footerBlueBase_1;
    public SolidColorBrush FooterBlueBase_1
    {
        get => _footerBlueBase_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _footerBlueBase_1 = value;
            OnPropertyChanged(nameof(FooterBlueBase_1));
        }
    }

    private SolidColorBrush _footerBlueBase_2;
    public SolidColorBrush FooterBlueBase_2
    {
        get => _footerBlueBase_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _footerBlueBase_2 = value;
            OnPropertyChanged(nameof(FooterBlueBase_2));
        }
    }

    private SolidColorBrush _footerBlueBase_3;
    public SolidColorBrush FooterBlueBase_3
    {
        get => _footerBlueBase_3;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _footerBlueBase_3 = value;
            OnPropertyChanged(nameof(FooterBlueBase_3));
        }
    }
    
    /// <summary>
    /// Like every brush property, this starts as null until a load method assigns it.
    /// </summary>
    private SolidColorBrush _baseGreen_1;
    /// <summary>
    /// All four BaseGreen brushes receive the same values from both load methods, so a theme switch
    /// replaces them without any change in the value given to FromHex.
    /// </summary>
    public SolidColorBrush BaseGreen_1
    {
        get => _baseGreen_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseGreen_1 = value;
            OnPropertyChanged(nameof(BaseGreen_1));
        }
    }

    private SolidColorBrush _baseGreen_2;
    public SolidColorBrush BaseGreen_2
    {
        get => _baseGreen_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseGreen_2 = value;
            OnPropertyChanged(nameof(BaseGreen_2));
        }
    }

    private SolidColorBrush _baseGreen_3;
    public SolidColorBrush BaseGreen_3
    {
        get => _baseGreen_3;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseGreen_3 = value;
            OnPropertyChanged(nameof(BaseGreen_3));
        }
    }
    
    private SolidColorBrush _baseGreen_4;
    public SolidColorBrush BaseGreen_4
    {
        get => _baseGreen_4;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseGreen_4 = value;
            OnPropertyChanged(nameof(BaseGreen_4));
        }
    }

    /// <summary>
    /// BaseRed_1 and BaseRed_2 also keep the same values across both themes. BaseRed_3 is the only
    /// one of the three red brushes that each load method sets differently.
    /// </summary>
    private SolidColorBrush _baseRed_1;
    public SolidColorBrush BaseRed_1
    {
        get => _baseRed_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseRed_1 = value;
            OnPropertyChanged(nameof(BaseRed_1));
        }
    }

    private SolidColorBrush _baseRed_2;
    public SolidColorBrush BaseRed_2
    {
        get => _baseRed_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseRed_2 = value;
            OnPropertyChanged(nameof(BaseRed_2));
        }
    }

    private SolidColorBrush _baseRed_3;
    public SolidColorBrush BaseRed_3
    {
        get => _baseRed_3;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseRed_3 = value;
            OnPropertyChanged(nameof(BaseRed_3));
        }
    }
    
    private SolidColorBrush _backgroundOverlay;
    public SolidColorBrush BackgroundOverlay
    {
        get => _backgroundOverlay;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _backgroundOverlay = value;
            OnPropertyChanged(nameof(BackgroundOverlay));
        }
    }

    private SolidColorBrush _foregroundOverlay;
    public SolidColorBrush ForegroundOverlay
    {
        get => _foregroundOverlay;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _foregroundOverlay = value;
            OnPropertyChanged(nameof(ForegroundOverlay));
        }
    }

    /// <summary>
    /// BackgroundButton, BackgroundHover and BackgroundPressed follow the two overlay brushes in
    /// both load methods, so a control bound to all five sees their updates in that order within
    /// one switch.
    /// </summary>
    private SolidColorBrush _backgroundButton;
    public SolidColorBrush BackgroundButton
    {
        get => _backgroundButton;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _backgroundButton = value;
            OnPropertyChanged(nameof(BackgroundButton));
        }
    }

    private SolidColorBrush _backgroundHover;
    public SolidColorBrush BackgroundHover
    {
        get => _backgroundHover;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _backgroundHover = value;
            OnPropertyChanged(nameof(BackgroundHover));
        }
    }

    private SolidColorBrush _backgroundPressed;
    public SolidColorBrush BackgroundPressed
    {
        get => _backgroundPressed;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _backgroundPressed = value;
            OnPropertyChanged(nameof(BackgroundPressed));
        }
    }
    
    /// <summary>
    /// The five exchange brushes are the last properties each load method sets, so their
    /// notifications arrive just before OnThemeChanged fires.
    /// </summary>
    private SolidColorBrush _exchangeHuobiBlue_1;
    public SolidColorBrush ExchangeHuobiBlue_1
    {
        get => _exchangeHuobiBlue_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _exchangeHuobiBlue_1 = value;
            OnPropertyChanged(nameof(ExchangeHuobiBlue_1));
        }
    }

    private SolidColorBrush _exchangeHuobiBlue_2;
    public SolidColorBrush ExchangeHuobiBlue_2
    {
        get => _exchangeHuobiBlue_2;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _exchangeHuobiBlue_2 = value;
            OnPropertyChanged(nameof(ExchangeHuobiBlue_2));
        }
    }
    
    private SolidColorBrush _exchangeHuobiBase;
    public SolidColorBrush ExchangeHuobiBase
    {
        get => _exchangeHuobiBase;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _exchangeHuobiBase = value;
            OnPropertyChanged(nameof(ExchangeHuobiBase));
        }
    }

    private SolidColorBrush _exchangePhemexBase;
    public SolidColorBrush ExchangePhemexBase
    {
        get => _exchangePhemexBase;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _exchangePhemexBase = value;
            OnPropertyChanged(nameof(ExchangePhemexBase));
        }
    }

    private SolidColorBrush _exchangeOkxBase;
    public SolidColorBrush ExchangeOkxBase
    {
        get => _exchangeOkxBase;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _exchangeOkxBase = value;
            OnPropertyChanged(nameof(ExchangeOkxBase));
        }
    }
    
    /// <summary>
    /// In the light theme this holds Brushes.Transparent, which is already frozen, so the Freeze
    /// branch in this setter is skipped for that value.
    /// </summary>
    private SolidColorBrush _baseAdditive_1;
    public SolidColorBrush BaseAdditive_1
    {
        get => _baseAdditive_1;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseAdditive_1 = value;
            OnPropertyChanged(nameof(BaseAdditive_1));
        }
    }

    private SolidColorBrush _baseProgressBar;
    public SolidColorBrush BaseProgressBar
    {
        get => _baseProgressBar;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseProgressBar = value;
            OnPropertyChanged(nameof(BaseProgressBar));
        }
    }

    /// <summary>
    /// Set immediately after BaseAdditive_1 in both load methods, so it is announced before the
    /// overlay, button and exchange brushes.
    /// </summary>
    private SolidColorBrush _baseDisabled;
    public SolidColorBrush BaseDisabled
    {
        get => _baseDisabled;
        set
        {
            if (!value.IsFrozen)
            {
                value.Freeze();
            }

            _baseDisabled = value;
            OnPropertyChanged(nameof(BaseDisabled));
        }
    }
    
    /// <summary>
    /// Stays null until a binding or other listener subscribes. It is raised once for each brush
    /// assignment, so a full theme load produces one event per brush property.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Every setter passes its name explicitly with nameof, so the CallerMemberName default is not
    /// used here. A setter that left out the argument would still get its own property name,
    /// supplied by the compiler.
    /// </summary>
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
    {
        // Invokes the handlers synchronously on the calling thread, with a new event args object
        // each time. The frozen brushes themselves can be read from any thread, but bindings are
        // notified on whichever thread called the load method.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
