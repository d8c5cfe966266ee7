using System;

namespace ForwardContracts
{
	/// <summary>
	/// Plugin that is able to support autonomous (synchronous) connection to a
	/// physical POS.
	/// </summary>
	public interface IAutonomousPosPlugin : IBasePosPlugin, IDisposable
	{
		/// <summary>
		/// Event called when the plugin connects to its POS. 
		/// </summary>
		event EventHandler OnConnected;

		/// <summary>
		/// Race condition: It may be possible that the POS disconnects
		/// *after* OnT23MessageData() is called and *before* Stop() may have the
		/// time to be disconnected.  We need a way to notice to GPPF that the
		/// plugin doesn't listen anymore/ or to let them know what is their current
		/// state.
		/// 
		/// We can't relly on exception thrown by Start() because it happen only
		/// when the plugin attempt to *reconnect* the POS.
		/// </summary>
		event EventHandler OnDisconnected;


		/// <summary>
		///  Event called when the plugin sends its data to the GPPF.
		/// </summary>
		event EventHandler<DataReadyEventArgs> OnDataReady;

		/// <summary>
		/// The plugin has a couple of second to setup whatever it needs to receive
		/// POS information.  It is forbidden to enter into any infinite operations.
		/// </summary>
		/// <param name="settings">The data specified under the settings section in the
		/// configuration file</param>
		void Setup(string settings);

		/// <summary>
		/// We will be using a thread attached to this funciton to actually
		/// receive POS info, the plugin implementor is not in charge of creating
		/// and destroying this thread.
		/// </summary>
		/// <returns>Since POS systems are differents from each other, we shouldn't
		/// handle the reconnection on their own.  So if plugins need a reconnection
		/// to its POS, the plugin implementor is expected to return 'false'.  Returning
		/// 'true' mean that the plugin doesn't need a reconnection; eg everything went
		/// with success.</returns>
		bool Start();

		/// <summary>
		/// Stop the current thread and release the POS object.
		/// </summary>
		void Stop();
	}
}
