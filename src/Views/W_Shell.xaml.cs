/*
 * Main window: a transitioner (tsContent) holds the slides, a snackbar queue shows short messages,
 * and a dialog host shows modal views. Child views reach it through their Host property and call
 * ShowSlide, Notify or NotifyNewVersion. The constructor builds the message queue and then copies
 * stored settings into dependency properties. Setting IsPrereleaseIncluded there can fire a
 * callback that pushes the value to the destination view and writes it back to settings. Menu
 * buttons close the popup before acting, and closing the window ends the application.
 */
using Jalvivex.AgeInstaller.Helpers;
using Jalvivex.GenericLibrary;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemes.Wpf.Transitions;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views;
/// <summary>
/// W_Shell.xaml 的互動邏輯
/// </summary>
public partial class W_Shell : Window {
    public static readonly DependencyProperty MessageQueueProperty =
        DependencyProperty.Register("MessageQueue", typeof(SnackbarMessageQueue), typeof(W_Shell));

    public SnackbarMessageQueue MessageQueue {
        get { return (SnackbarMessageQueue)GetValue(MessageQueueProperty); }
        set { SetValue(MessageQueueProperty, value); }
    }

    public static readonly DependencyProperty IsAutoUpdateCheckingEnabledProperty =
        DependencyProperty.Register("IsAutoUpdateCheckingEnabled", typeof(bool), typeof(W_Shell), new PropertyMetadata(false));

    public bool IsAutoUpdateCheckingEnabled {
        get { return (bool)GetValue(IsAutoUpdateCheckingEnabledProperty); }
        set { SetValue(IsAutoUpdateCheckingEnabledProperty, value); }
    }

    public static readonly DependencyProperty IsDebugModeProperty =
        DependencyProperty.Register("IsDebugMode", typeof(bool), typeof(W_Shell), new PropertyMetadata(false));

    public bool IsDebugMode {
        get { return (bool)GetValue(IsDebugModeProperty); }
        set { SetValue(IsDebugModeProperty, value); }
    }

    public static readonly DependencyProperty IsPrereleaseIncludedProperty =
        DependencyProperty.Register(
            "IsPrereleaseIncluded",
            typeof(bool),
            typeof(W_Shell),
            new PropertyMetadata(AgeInstallerSettingsHelper.IS_PRERELEASE_INCLUDED, isPrereleaseIncludedChanged)
        );

    public bool IsPrereleaseIncluded {
        get { return (bool)GetValue(IsPrereleaseIncludedProperty); }
        set { SetValue(IsPrereleaseIncludedProperty, value); }
    }
    /// <summary>
    /// Runs only when the value actually changes, so loading a stored false onto the false default
    /// fires nothing. A stored true writes the setting back, hands the value to v_SelectDestination
    /// and calls its CheckIfOldVersionExist.
    /// </summary>
    private static void isPrereleaseIncludedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var newValue = (bool)e.NewValue;
        AgeInstallerSettingsHelper.IsPrereleaseIncluded = newValue;
        if (d != null) {
            (d as W_Shell).v_SelectDestination.IsPrereleaseIncluded = newValue;
            (d as W_Shell).v_SelectDestination.CheckIfOldVersionExist();
        }
    }

    private TransitionerSlide EmptySlide = new TransitionerSlide() {
        ForwardWipe = new FadeWipe() { Duration = TimeSpan.FromSeconds(2) },
        BackwardWipe = new FadeWipe() { Duration = TimeSpan.FromSeconds(2) },
        Content = new TextBlock {
            Text = "EMPTY SLIDE",
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        },
    };

    private TransitionerSlide CompletedSlide = new TransitionerSlide() {
        OpeningEffect = new TransitionEffect { Kind = TransitionEffectKind.SlideInFromRight, Duration = TimeSpan.FromSeconds(2) },
        ForwardWipe = new FadeWipe() { Duration = TimeSpan.FromSeconds(5) },
        BackwardWipe = new FadeWipe() { Duration = TimeSpan.FromSeconds(5) },
        Content = new V_Complete(),
    };

    public W_Shell() {
        InitializeComponent();
        // Message duration comes from MessageInterval in milliseconds: 5000 by default, i.e. five
        // seconds.
        MessageQueue = new SnackbarMessageQueue(TimeSpan.FromMilliseconds(AgeInstallerSettingsHelper.MessageInterval));
        v_About = new V_About();

        // Must follow InitializeComponent, since loading IsPrereleaseIncluded can call into
        // v_SelectDestination, which must already be set.
        loadSettings();
        initializeUI();
    }

    private void loadSettings() {
        IsDebugMode = AppGlobalHelper.IsDebugMode;
        // The splash view reads this copy when it loads to decide whether to start the update
        // check.
        IsAutoUpdateCheckingEnabled = AgeInstallerSettingsHelper.IsAutoUpdateCheckingEnabled;
        IsPrereleaseIncluded = AgeInstallerSettingsHelper.IsPrereleaseIncluded;
    }

    private void initializeUI() {
        this.Title = SettingsHelper.AppDisplayName;
    }

    public void Notify(object content) {
        MessageQueue.Enqueue(content);
    }

    /// <summary>
    /// Overload that adds an action button to the message; actionHandler runs when that button is
    /// pressed.
    /// </summary>
    public void Notify(object content, object actionContent, Action actionHandler) {
        MessageQueue.Enqueue(content, actionContent, actionHandler);
    }

    public void NotifyNewVersion() {
        DialogHostEx.ShowDialog(dialogHost, new V_NewVersion());
    }

    public void ShowCustomDialog(string title, string message, MessageBoxButton availableButtons) {
        DialogHostEx.ShowDialog(dialogHost, new V_Dialog() {
            Title = title,
            Message = message,
            AvailableButtons = availableButtons,
        });
    }

    /// <summary>
    /// Looks up the slide's position in tsContent; a slide not among its items gives -1, which
    /// leaves nothing selected.
    /// </summary>
    public void ShowSlide(TransitionerSlide slide) {
        tsContent.SelectedIndex = tsContent.Items.IndexOf(slide);
    }

    private async void buttonCheckUpdate_Click(object sender, RoutedEventArgs e) {
        popupMenu.IsPopupOpen = false;

        // A false result means no newer version was found, or the check failed.
        if (await VersionChecker.CheckUpdate()) {
            NotifyNewVersion();
        } else {
            Notify(SettingsHelper.AppDisplayName + "目前是最新版本。");
        }
    }

    private void buttonViewAllVersion_Click(object sender, RoutedEventArgs e) {
        popupMenu.IsPopupOpen = false;

        ShowSlide(s_EntitySelection);
    }

    private void buttonLogViewer_Click(object sender, RoutedEventArgs e) {
        popupMenu.IsPopupOpen = false;
        AppGlobalHelper.W_LOGVIEWER.Show();
    }

    public V_About v_About;
    /// <summary>
    /// The same V_About instance, built in the constructor, is shown each time.
    /// </summary>
    private async void buttonAbout_Click(object sender, RoutedEventArgs e) {
        popupMenu.IsPopupOpen = false;
        await DialogHostEx.ShowDialog(dialogHost, v_About);
    }

    /// <summary>
    /// Ends the application even if other windows, such as the log viewer, are still open.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e) {
        Application.Current.Shutdown();
    }

    #region Test
    /// <summary>
    /// Swaps out all slides for the empty and completed test slides defined above.
    /// </summary>
    private void slidetest() {
        tsContent.Items.Clear();
        tsContent.Items.Add(EmptySlide);
        tsContent.Items.Add(CompletedSlide);
    }

    private void buttonTest_Click(object sender, RoutedEventArgs e) {
        ShowSlide(s_Complete);
    }

    private void buttonTest2_Click(object sender, RoutedEventArgs e) {
        // Flips between the first two items: index 0 goes to 1, and any other index goes to 0.
        tsContent.SelectedIndex = (tsContent.SelectedIndex == 0 ? 1 : 0);
    }
    #endregion
}
