/*
 * Connects the settings page's named controls to properties of whatever object becomes its binding
 * context, using string paths set in code. The constructor builds the visual tree, then calls
 * ApplyBindings, which attaches combo box sources and selections, switches, a numeric entry, a
 * slider, labels and tap commands. Paths starting with User go through a nested object, so they
 * resolve only once it is present.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFNumericUpDownEntry;

namespace ixvaTec
{
    public partial class SettingsPage : ContentPage
    {

        public SettingsPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the named control fields; called
            // earlier, every field here would still be null and throw.
            ApplyBindings();
        }

        private void ApplyBindings()
        {
            cbLanguages.SetBinding(SfComboBox.DataSourceProperty, "Languages");
            cbLanguages.SetBinding(SfComboBox.SelectedItemProperty, "SelectedLanguage");

            cbColors.SetBinding(SfComboBox.DataSourceProperty, "Colors");
            cbColors.SetBinding(SfComboBox.SelectedItemProperty, "SelectedColor");

            swIsNotificationEnabled.SetBinding(Switch.IsToggledProperty, "User.IsPushNotificationsEnabled");

            pcrMetricUnits.SetBinding(SfComboBox.DataSourceProperty, "Units");
            pcrMetricUnits.SetBinding(SfComboBox.SelectedItemProperty, "SelectedUnit");

            restTimeNumericUpDown.SetBinding(NumericUpDownEntry.ValueProperty, "User.RestTime");

            swIsVibrateEnabled.SetBinding(Switch.IsToggledProperty, "User.IsVibrateEnabled");

            swIsSpeechEnabled.SetBinding(Switch.IsToggledProperty, "User.IsSpeechEnabled");

            // These three controls are enabled only while User.IsSpeechEnabled is true, so they
            // follow the speech switch bound just above.
            btnSoundOff.SetBinding(IsEnabledProperty, "User.IsSpeechEnabled");
            slVolume.SetBinding(IsEnabledProperty, "User.IsSpeechEnabled");
            btnSoundOn.SetBinding(IsEnabledProperty, "User.IsSpeechEnabled");

            // Both sound buttons bind the same SoundTestCommand and set no CommandParameter, so
            // the command cannot tell which one was tapped.
            var soundOffTap = new TapGestureRecognizer();
            soundOffTap.SetBinding(TapGestureRecognizer.CommandProperty, "SoundTestCommand");
            btnSoundOff.GestureRecognizers.Add(soundOffTap);

            slVolume.SetBinding(Slider.ValueProperty, "User.SpeechVolume");

            var soundOnTap = new TapGestureRecognizer();
            soundOnTap.SetBinding(TapGestureRecognizer.CommandProperty, "SoundTestCommand");
            btnSoundOn.GestureRecognizers.Add(soundOnTap);

            swEnableCountDown.SetBinding(Switch.IsToggledProperty, "User.IsCountDownEnabled");

            swEnableNotify.SetBinding(Switch.IsToggledProperty, "User.IsNotificationEnabled");

            // Backup, Azure backup and restore all share the AssignButton flag for their enabled
            // state.
            btnBackupAzure.SetBinding(IsEnabledProperty, "AssignButton");
            var backupAzureTap = new TapGestureRecognizer();
            backupAzureTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackupAzureClick");
            btnBackupAzure.GestureRecognizers.Add(backupAzureTap);

            // No converter or format string is given, so the label shows the value's default text
            // form.
            lblLastupdateAzure.SetBinding(Label.TextProperty, "User.LastSyncDate");

            btnBackup.SetBinding(IsEnabledProperty, "AssignButton");
            var backupTap = new TapGestureRecognizer();
            backupTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackupClick");
            btnBackup.GestureRecognizers.Add(backupTap);

            btnRestore.SetBinding(IsEnabledProperty, "AssignButton");
            var restoreTap = new TapGestureRecognizer();
            restoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "RestoreClick");
            btnRestore.GestureRecognizers.Add(restoreTap);

            pcrFreq.SetBinding(SfComboBox.DataSourceProperty, "SyncFreqs");
            pcrFreq.SetBinding(SfComboBox.SelectedItemProperty, "SelectedSyncFreq");

            lblLastupdate.SetBinding(Label.TextProperty, "User.LastBackupDate");
        }
    }
}
