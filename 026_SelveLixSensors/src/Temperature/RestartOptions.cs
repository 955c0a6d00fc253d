namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Restart Options
    /// </summary>
    public enum RestartOptions
    {
        /// <summary>
        /// Logoff
        /// </summary>
        LogOff = 0,
        /// <summary>
        /// Power off the computer.
        /// </summary>
        PowerOff = 8,
        /// <summary>
        /// Reboot
        /// </summary>
        Reboot = 2,
        /// <summary>
        /// Shutdown
        /// </summary>
        ShutDown = 1,
        /// <summary>
        /// Suspend
        /// </summary>
        Suspend = -1,
        /// <summary>
        /// Hibernate
        /// </summary>
        Hibernate = -2
    }
}
