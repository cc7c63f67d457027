using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;

namespace TalriTec.Capture.App.Views;

/// <summary>Capture settings: output folder, career limits, abort key, theme.</summary>
public partial class SettingsView : UserControl
{
    CaptureContext context = null!;
    string abortKeyName = "";
    bool capturingAbortKey;
    bool showingSettings;

    public SettingsView()
    {
        InitializeComponent();

        // Tunnelled, so it fires before the child controls handle the key.
        AddHandler(
            KeyDownEvent,
            OnAbortKeyDown,
            RoutingStrategies.Tunnel,
            handledEventsToo: false);
    }

    /// <summary>Raised with a message for the log.</summary>
    public event Action<string>? Logged;

    public void Attach(CaptureContext shared)
    {
        context = shared;
        Show();
    }

    void Show()
    {
        var config = context.Config;

        // The theme ComboBox's SelectionChanged applies the theme live; flag the
        // refresh so filling the box here does not apply it again.
        showingSettings = true;
        ThemeBox.ItemsSource = CaptureTheme.Modes;
        ThemeBox.SelectedItem = CaptureTheme.Normalize(config.Theme);
        showingSettings = false;

        OutputBox.Text = config.OutputDirectory;

        abortKeyName = config.AbortKey;
        AbortKeyButton.Content = config.AbortKey;

        MaxCareersBox.Value = config.MaxCareers;
        MinRatingBox.Value = config.MinRating;
        SkipBox.Value = config.SkipCareers;
        ConfirmBox.IsChecked = config.ConfirmEachCareer;
        KnownStopBox.IsChecked = config.StopOnKnownCareer;
    }

    // ---- theme -------------------------------------------------------------

    void OnThemeChanged(object? sender, SelectionChangedEventArgs args)
    {
        // The initial Show() pass fires too, but the theme is already in force.
        if (!showingSettings)
        {
            CaptureTheme.Apply(ThemeBox.SelectedItem as string);
        }
    }

    // ---- output folder -------------------------------------------------------

    async void OnBrowseOutput(object? sender, RoutedEventArgs args)
    {
        var top = TopLevel.GetTopLevel(this);
        if (top == null)
        {
            return;
        }

        // Start the picker where the field already points, when it is a real folder.
        var folders = await top.StorageProvider.OpenFolderPickerAsync(
            new FolderPickerOpenOptions
            {
                Title = "Choose the output folder",
                SuggestedStartLocation = await TryGetFolder(top, OutputBox.Text),
            });

        if (folders.Count > 0)
        {
            OutputBox.Text = folders[0].TryGetLocalPath() ?? OutputBox.Text;
        }
    }

    static async Task<IStorageFolder?> TryGetFolder(TopLevel top, string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        try
        {
            var full = Path.GetFullPath(path.Trim(), AppContext.BaseDirectory);
            return Directory.Exists(full)
                ? await top.StorageProvider.TryGetFolderFromPathAsync(full)
                : null;
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    // ---- abort key ---------------------------------------------------------

    void OnAbortKeyClick(object? sender, RoutedEventArgs args)
    {
        capturingAbortKey = true;
        AbortKeyButton.Content = "Press a key";
    }

    void OnAbortKeyDown(object? sender, KeyEventArgs args)
    {
        if (!capturingAbortKey)
        {
            return;
        }

        // Mark it handled so nothing else acts on the keystroke.
        args.Handled = true;

        var name = AbortKeyName(args.Key);
        if (name == null)
        {
            SavedText.Text = $"{args.Key} cannot be the abort key. Use a letter, digit, F-key, "
                             + "or Esc, End, Home, Enter, Space, Backspace, Tab.";
            return;
        }

        abortKeyName = name;
        capturingAbortKey = false;
        AbortKeyButton.Content = name;
    }

    void OnAbortKeyLostFocus(object? sender, RoutedEventArgs args)
    {
        if (!capturingAbortKey)
        {
            return;
        }

        capturingAbortKey = false;
        AbortKeyButton.Content = abortKeyName;
    }

    /// <summary>
    /// The config name for an abort key the tool supports, or null when the key
    /// is not one.
    /// </summary>
    static string? AbortKeyName(Key key)
    {
        // Must mirror CaptureConfig.VirtualKey, which the abort poller uses.
        return key switch
        {
            >= Key.F1 and <= Key.F12 => "F" + ((int)key - (int)Key.F1 + 1),
            >= Key.A and <= Key.Z => ((char)('A' + ((int)key - (int)Key.A))).ToString(),
            >= Key.D0 and <= Key.D9 => ((char)('0' + ((int)key - (int)Key.D0))).ToString(),
            >= Key.NumPad0 and <= Key.NumPad9 => ((char)('0' + ((int)key - (int)Key.NumPad0))).ToString(),
            Key.Escape => "Esc",
            Key.End => "End",
            Key.Home => "Home",
            Key.Enter => "Enter",
            Key.Space => "Space",
            Key.Back => "Backspace",
            Key.Tab => "Tab",
            _ => null,
        };
    }

    // ---- save ------------------------------------------------------------------

    void OnSaveSettings(object? sender, RoutedEventArgs args)
    {
        try
        {
            CaptureConfig.VirtualKey(abortKeyName);
        }
        catch (InvalidOperationException ex)
        {
            SavedText.Text = ex.Message;
            return;
        }

        var config = context.Config;
        config.OutputDirectory = (OutputBox.Text ?? "").Trim();
        config.AbortKey = abortKeyName;
        config.MaxCareers = MaxCareersBox.Value is > 0 ? (int)MaxCareersBox.Value.Value : null;
        config.MinRating = MinRatingBox.Value is > 0 ? (int)MinRatingBox.Value.Value : null;
        config.SkipCareers = SkipBox.Value is > 0 ? (int)SkipBox.Value.Value : 0;

        config.Theme = CaptureTheme.Normalize(ThemeBox.SelectedItem as string);
        config.ConfirmEachCareer = ConfirmBox.IsChecked == true;
        config.StopOnKnownCareer = KnownStopBox.IsChecked == true;

        context.SaveConfig();
        SavedText.Text = "Saved.";
        Logged?.Invoke("Settings saved.");
    }
}
