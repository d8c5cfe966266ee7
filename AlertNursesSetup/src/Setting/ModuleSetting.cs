using System;

namespace AlertNursesSetup.Setting
{
    /// <summary>
    /// Settings of the nurse-call module, kept by the host as the control's Setting string.
    /// </summary>
    [Serializable]
    public class ModuleSetting
    {
        public ComPortSetting Port { get; set; } = new ComPortSetting();

        public int RefreshTime { get; set; } = 1;

        /// <summary>ESPA address of this station (polled by the control station).</summary>
        public int PoolDevice { get; set; } = 2;

        /// <summary>ESPA address of the control station.</summary>
        public int ControlStation { get; set; } = 1;
    }
}
