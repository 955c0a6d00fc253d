/*
 * Edits the application's logging settings and reports on the reading database file ta.sdf in the
 * chosen log folder. The constructor snapshots the logging configuration. OK commits it only when
 * the folder text box passes its binding validation, and Close rolls it back. Each change to the
 * folder text re-checks the database's presence, size and reading count. The status line carries a
 * rebuild link that deletes and recreates the file after confirmation.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System;
using SelveLix.Common;
using SelveLix.Sensors.Temperature;
	
namespace SelveLix.Console
{
	/// <summary>
	/// Interaction logic for LoggingWindow.xaml
	/// </summary>
	public partial class LoggingWindow : Window
	{
		/// <summary>
		/// Same object as settings.Logging, so Snapshot, Commit and Rollback all act on the shared
		/// settings.
		/// </summary>
		private LoggingConfiguration _localLogging;

		public LoggingWindow()
		{
			InitializeComponent();

			SettingsManager settings = (System.Windows.Application.Current as App).Settings;

			canvas_Logging.DataContext = settings;
			_localLogging = settings.Logging;
			// Taken before the user edits anything; the Commit and Rollback calls in the button
			// handlers pair with it.
			_localLogging.Snapshot();
			FillDBInformation();
		}

		private void btn_OK_Click(object sender, RoutedEventArgs e)
		{
			// Pushes the typed folder to the source so its validation rules run now; if the
			// binding reports an error, the window stays open and nothing is committed.
			txt_LocalLogFolder.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			bool valid = !txt_LocalLogFolder.GetBindingExpression(TextBox.TextProperty).HasError;

			if (valid == true)
			{
				_localLogging.Commit();
				this.Close();
			}
		}

		private void btn_Close_Click(object sender, RoutedEventArgs e)
		{
			_localLogging.Rollback();
			this.Close();
		}

		private void btn_Browse_Click(object sender, RoutedEventArgs e)
		{
			string startPath = txt_LocalLogFolder.Text;

			// An empty folder box starts the browser at the process's current directory.
			if (string.IsNullOrEmpty(startPath))
			{
				startPath = Environment.CurrentDirectory;
			}

			System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
			fbd.SelectedPath = startPath;
			fbd.ShowNewFolderButton = true;

			if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				SettingsManager settings = (System.Windows.Application.Current as App).Settings;
				// Sets the settings directly as well as the text box; the text change then
				// refreshes the database info.
				settings.Logging.LogDirectory = fbd.SelectedPath;
				txt_LocalLogFolder.Text = fbd.SelectedPath;
			}
		}

		private void txt_LocalLogFolder_TextChanged(object sender, TextChangedEventArgs e)
		{
			FillDBInformation();
		}

		/// <summary>
		/// A missing file is created without asking. An existing file needs a Yes first, and the
		/// prompt warns about the service when it is running.
		/// </summary>
		private void rebuild_Click(object sender, RoutedEventArgs e)
		{
			string dbPath;
			try
			{
				// Invalid path characters make Path.Combine throw ArgumentException, and the click
				// then does nothing.
				dbPath = Path.Combine(txt_LocalLogFolder.Text, "ta.sdf");
			}
			catch (ArgumentException)
			{
				return;
			}
			bool rebuild = !File.Exists(dbPath);

			if (rebuild == false)
			{
				string msg = string.Empty;
				Utility.ServiceWrapper service = new Utility.ServiceWrapper();

				if (service.IsRunning == true)
				{
					msg = "Temperature@lert is currently running.  Rebuilding the database will erase all\r\n" +
						"readings and requires the service to be stopped.  Continue?";
				}
				else
				{
					msg = "Rebuilding the database will erase all readings.  Continue?";
				}

				rebuild = MessageBox.Show(msg, "Rebuild", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
			}

			if (rebuild == true)
			{
				// CreateDatabaseIfNecessary leaves an existing file alone, so the confirmed erase happens here.
				File.Delete(dbPath);
				DatabaseChecker.CreateDatabaseIfNecessary(dbPath);
				FillDBInformation();
			}
		}

		private void FillDBInformation()
		{
			string dbPath = null;
			try
			{
				dbPath = Path.Combine(txt_LocalLogFolder.Text, "ta.sdf");
			}
			catch (ArgumentException)
			{
			}

			// If Combine threw, dbPath is still null and File.Exists returns false, so the window
			// shows Not Found.
			if (File.Exists(dbPath))
			{
				FileInfo fileInfo = new FileInfo(dbPath);

				AdjustStatusStyle("OK");
				AdjustSizeStyle(fileInfo.Length);
				AdjustRecordStyle(DatabaseChecker.GetLogCount(txt_LocalLogFolder.Text));
			}
			else
			{
				AdjustStatusStyle("Not Found");
				AdjustSizeStyle(null);
				AdjustRecordStyle(null);
			}
		}

		private void AdjustStatusStyle(string text)
		{
			Bold bold = new Bold(new Run(text));

			if (text == "OK")
			{
				bold.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Green);
			}
			else
			{
				bold.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
			}

			Hyperlink hyperlink = new Hyperlink();
			hyperlink.Inlines.Add(new Run(" [rebuild]"));
			hyperlink.Click += new RoutedEventHandler(rebuild_Click);

			// Clearing first makes each call replace the line, so repeated refreshes don't stack
			// runs or rebuild links.
			textBlock_DatabaseStatus.Inlines.Clear();
			textBlock_DatabaseStatus.Inlines.Add(new Run("Database: "));
			textBlock_DatabaseStatus.Inlines.Add(bold);
			textBlock_DatabaseStatus.Inlines.Add(hyperlink);
		}

		private void AdjustSizeStyle(long? size)
		{
			string suffix = size == null ? string.Empty : "MB";
			// Bytes are divided by 1,000,000 and rounded to two places: 2,345,678 bytes shows as
			// 2.35MB, while null shows N/A with no suffix.
			string value = size == null ? "N/A" : Math.Round((decimal)size.Value / 1000000m, 2).ToString();
			AdjustSimpleStyle(textBlock_DatabaseSize.Inlines, "Size", suffix, value);
		}

		private void AdjustRecordStyle(long? count)
		{
			string value = count == null ? "N/A" : count.ToString();
			AdjustSimpleStyle(textBlock_DatabaseRecordCount.Inlines, "Readings", "", value);
		}

		/// <summary>
		/// Replaces the block with "prefix: " in plain text, followed by the value and suffix in
		/// bold.
		/// </summary>
		private void AdjustSimpleStyle(InlineCollection inlines, string prefix, string suffix, string value)
		{
			string label = string.Format("{0}: ", prefix);
			string text = string.Format("{0}{1}", value, suffix);
			inlines.Clear();
			inlines.Add(new Run(label));
			inlines.Add(new Bold(new Run(text)));
		}
	}
}
