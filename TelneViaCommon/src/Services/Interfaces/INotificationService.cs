/*
 * Contract for reporting a success, an error, or an exception with extra message and details, each
 * under a title.
 */
using System;

namespace TelneVia.Common.Services.Interfaces
{
	public interface INotificationService
	{
		void Success(string message, string title);
		void Error(string message, string title);
		void Exception(Exception exception, string message, string details, string title);
	}
}
