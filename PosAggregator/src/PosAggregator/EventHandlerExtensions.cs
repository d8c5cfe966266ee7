/*
 * Extension methods that raise an event only when it has subscribers, so a caller needs no null
 * check of its own.
 */
using System;
using log4net;
using DRAREREX.Misc;
using PosAggregator.Data;
using PosAggregator.BL;
using PosAggregator.Data.MsSql;
using PosAggregator.Properties;

namespace PosAggregator
{
	public static class EventHandlerExtensions
	{
		public static void RaiseEvent(this EventHandler eventHandler, object sender, EventArgs e)
		{
			// The check uses the parameter's copy of the delegate, so a handler removed after this
			// call begins is still invoked.
			if (eventHandler != null)
				eventHandler(sender, e);
		}

		public static void RaiseEvent<T>(this EventHandler<T> eventHandler, object sender, T e) where T : EventArgs
		{
			if (eventHandler != null)
				eventHandler(sender, e);
		}
	}
}
