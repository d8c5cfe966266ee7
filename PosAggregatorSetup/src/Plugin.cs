/*
 * Connects the setup panel to its host through one parameter message. OnPanelLoad parses the
 * message and loads the days value and SERVER/SLAVE unions into the control. OnPanelSave writes
 * them back into the same message and returns its text. OnPanelLoad must run first, because it
 * sets _msg.
 */
using DRAREREX.AppSetting;
using DRAREREX.Misc;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PosAggregatorSetup
{
    public class Plugin : MdlContracts.IMdlPlugin, IDisposable
    {
		private static readonly Point DEFAULT_LOCATION = new Point(0, 90);
        private const string DAYS = "days";

		private readonly MdlSetupUserCtrl _control;
		private bool _disposed;
        private Msg _msg;

		public Plugin()
		{
			IntellectRoot.InitRoot();
			Application.EnableVisualStyles();
		    _control = new MdlSetupUserCtrl { Location = DEFAULT_LOCATION };
		}

		/// <summary>
		/// Days is set only when the message contains it; otherwise the control keeps its current
		/// value.
		/// </summary>
		public void OnPanelLoad(string parameters)
		{
			_msg = new Msg(parameters);

			if (_msg.ContainsParam(DAYS))
				_control.Days = _msg.GetParamAsInt32(DAYS);
			_control.Initialize(_msg.GetUnion("SERVER"), _msg.GetUnion("SLAVE"));
        }

        public string OnPanelSave()
		{
            // Replaces the SERVER union with the grid's rows; the rest of the loaded message is
            // carried over.
            _msg.SetUnion("SERVER", _control.GetServers());
            _msg.SetParamInt(DAYS, _control.Days);
            
            return _msg.ToString();
		}

		public Control GetControl()
		{
			return _control;
		}

		#region Dispose

		public void Dispose()
		{
			dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed flag makes repeated calls do nothing.
		/// </summary>
		protected virtual void dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					_control.Dispose();
				}
				_disposed = true;
			}
		}

		#endregion //Dispose
	}
}
