/*
 * Holds one user's app settings as properties with defaults, and announces setter changes through
 * PropertyChanged so listeners can react. Every setter except IsNotificationEnabled raises the
 * event even when the value is unchanged. IsNotificationEnabled also switches the foreground
 * notification mode. Several setters wrap the assignment in a try/catch that resets the field to
 * false or null and reports the exception, then still raise the event. Tempo and UnitSystemId are
 * auto-properties that raise no event.
 */
using myNotifications;
using System;
using System.ComponentModel;

using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;

namespace Fitness.Shared.Database.Model
{
	public class User : INotifyPropertyChanged
    {

		/// <summary>
		/// Starts as a new Tempo instance; replacing it raises no PropertyChanged.
		/// </summary>
		public Tempo Tempo { get; set; } = new Tempo();

		/// <summary>
		/// Defaults to 60; the setter stores any int, including zero or negative, without checks.
		/// </summary>
		private int restTime = 60;
		
		/// <summary>
		/// Defaults to 1 and, like Tempo, raises no change event when set.
		/// </summary>
		public int UnitSystemId { get; set; } = 1;

		public int RestTime
		{
			get { return this.restTime; }
			set
			{
				this.restTime = value;
				this.OnPropertyChanged(nameof(RestTime));
			}
		}

		private bool isVibrateEnabled;

		public bool IsVibrateEnabled
		{
			get { return this.isVibrateEnabled; }
			set
			{
                // If the guarded assignment throws, the field falls back to false and the
                // attempted value is reported; the event below fires either way.
                try
                {
				    if (this.isVibrateEnabled != value)
					    this.isVibrateEnabled = value;
                } catch (Exception ex)
                {
                    this.isVibrateEnabled = false;
                    ex.Report<bool>(nameof(value), value);
                }
				
				this.OnPropertyChanged(nameof(IsVibrateEnabled));
			}
		}

		private bool isScreenAlwaysOn;

		public bool IsScreenAlwaysOn
		{
			get { return this.isScreenAlwaysOn; }
			set
			{
				try
				{
					if (this.isScreenAlwaysOn != value)
						this.isScreenAlwaysOn = value;
				}
				catch (Exception ex)
				{
					this.isScreenAlwaysOn = false;
					// Unlike the vibrate and speech setters, this report passes no argument.
					ex.Report<object>();
				}

				
				this.OnPropertyChanged(nameof(IsScreenAlwaysOn));
			}
		}

		private bool autoBackup;

		public bool AutoBackup
		{
			get { return this.autoBackup; }
			set
			{
				this.autoBackup = value;
				this.OnPropertyChanged(nameof(AutoBackup));
			}
		}

		private DateTime? lastBackupDate;

		public DateTime? LastBackupDate
		{
			get { return this.lastBackupDate; }
			set
			{
				this.lastBackupDate = value;
				this.OnPropertyChanged(nameof(LastBackupDate));
			}
		}

		private DateTime? lastSyncDate;

		public DateTime? LastSyncDate
		{
			get { return this.lastSyncDate; }
			set
			{
				this.lastSyncDate = value;
				this.OnPropertyChanged(nameof(LastSyncDate));
			}
		}

		private bool isSpeechEnabled = true;

		public bool IsSpeechEnabled
		{
			get { return this.isSpeechEnabled; }
			set
			{
				try
				{
					if (this.isSpeechEnabled != value)
						this.isSpeechEnabled = value;
				}
				catch (Exception ex)
				{
					this.isSpeechEnabled = false;
					ex.Report<bool>(nameof(value), value);
				}
				
				this.OnPropertyChanged(nameof(IsSpeechEnabled));
			}
		}

		private double? speechVolume = 1;

		public double? SpeechVolume
		{
			get => this.speechVolume;
			set
			{
				try
				{
					if (this.speechVolume != value)
						this.speechVolume = value;
				}
				catch (Exception ex)
				{
					this.speechVolume = null;
					// Runs after the reset above, so the value reported is the null fallback, not
					// the attempted one.
					ex.Report<double?>(nameof(speechVolume), speechVolume);
				}
				
				this.OnPropertyChanged(nameof(SpeechVolume));
			}
		}

		private bool isCountDownEnabled = true;

		public bool IsCountDownEnabled
		{
			get { return this.isCountDownEnabled; }
			set
			{
				this.isCountDownEnabled = value;
				this.OnPropertyChanged(nameof(IsCountDownEnabled));
			}
		}

		private bool isNotificationEnabled = true;

		public bool IsNotificationEnabled
		{
			get { return this.isNotificationEnabled; }
			set
			{
				// Lets the nested assignment below stop: when the mode change returns the value
				// just stored, the nested set exits here.
				if (this.isNotificationEnabled == value)
					return;

				this.isNotificationEnabled = value;
				// Assigns through the property, not the field. For a requested true that comes
				// back true, the nested set returns at once. If it comes back false, the nested
				// call stores false, requests that mode, and raises its own event before this one.
				this.IsNotificationEnabled = ForegroundService.ChangeForegroundNotificationMode(value);
				this.OnPropertyChanged(nameof(IsNotificationEnabled));
			}
		}

		private bool isPushNotificationsEnabled = true;

		public bool IsPushNotificationsEnabled
		{
			get { return this.isPushNotificationsEnabled; }
			set
			{
				this.isPushNotificationsEnabled = value;
				this.OnPropertyChanged(nameof(IsPushNotificationsEnabled));
			}
		}

		private decimal weightTarget;

		public decimal WeightTarget
		{
			get { return this.weightTarget; }
			set
			{
				this.weightTarget = value;
				this.OnPropertyChanged(nameof(WeightTarget));
			}
		}

		private bool isSetsPlayAuto = true;

		public bool IsSetsPlayAuto
		{
			get { return this.isSetsPlayAuto; }
			set
			{
				this.isSetsPlayAuto = value;
				this.OnPropertyChanged(nameof(IsSetsPlayAuto));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The null-conditional call means raising with no subscribers does nothing.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
