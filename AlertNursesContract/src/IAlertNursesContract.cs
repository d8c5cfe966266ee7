using System;

namespace AlertNursesContract {
    /// <summary>
    /// A nurse-call connector created by the host with its IAlertNursesClient; disposing it stops it.
    /// </summary>
    public interface IAlertNursesContract : IDisposable {
    }
}
