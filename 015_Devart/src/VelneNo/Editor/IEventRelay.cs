/*
 * Subscribe and unsubscribe method pairs for click, changed, loaded and closed notifications, all
 * using the standard EventHandler signature.
 */
using System;

namespace VelneNo.Editor
{
	internal interface IEventRelay
	{
		void AddClick(EventHandler handler);

		void RemoveClick(EventHandler handler);

		void AddChanged(EventHandler handler);

		void RemoveChanged(EventHandler handler);

		void AddLoaded(EventHandler handler);

		void RemoveLoaded(EventHandler handler);

		void AddClosed(EventHandler handler);

		void RemoveClosed(EventHandler handler);
	}
}
