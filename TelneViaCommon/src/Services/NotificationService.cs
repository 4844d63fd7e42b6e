/*
 * Shows notifications as WPF message boxes with one OK button. Success uses the information icon
 * and errors use the error icon. An exception is reported as an error box built from its text
 * parts.
 */
using System;
using System.Linq;
using System.Windows;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Common.Services
{
	public class NotificationService : INotificationService
	{
		public void Success(string message, string title) => MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);

		public void Error(string message, string title) => MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);

		public void Exception(Exception exception, string message, string details, string title)
		{
			// Null or empty parts are dropped: message "Save failed", exception text "Disk full"
			// and null details give a two-line box.
			var lines = new[] { message, exception.Message, details }.Where(s => !string.IsNullOrEmpty(s));
			Error(string.Join(Environment.NewLine, lines), title);
		}
	}
}
