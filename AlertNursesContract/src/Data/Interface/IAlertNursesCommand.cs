namespace AlertNursesContract.Data.Interface {
    /// <summary>
    /// A message handed to IAlertNursesClient.OnObtainData.
    /// </summary>
    public interface IAlertNursesCommand {
        bool IsEmpty { get; }
    }
}
