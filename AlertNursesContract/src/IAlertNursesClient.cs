using AlertNursesContract.Data.Interface;
using System;

namespace AlertNursesContract {
    /// <summary>
    /// Implementations receive parsed messages and connection errors through these callbacks.
    /// </summary>
    public interface IAlertNursesClient {
        int ControlStation { get; }
        int PoolStation { get; }
        IAlertNursesConnector Connector { get; }

        /// <summary>
        /// Получены данные от сетевого соединения
        /// </summary>
        void OnObtainData(IAlertNursesCommand data);

        /// <summary>
        /// Ошибка от сетевого соединения
        /// </summary>
        void OnError(Exception error);
    }
}
