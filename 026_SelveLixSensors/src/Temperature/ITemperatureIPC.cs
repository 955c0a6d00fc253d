using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Interprocess service
    /// </summary>
    [ServiceContract(Namespace = "http://www.selvelix.example/pipe/v4")]
    public interface ITemperatureIPC
    {
        /// <summary>
        /// Gets the most recent temperaures as temperature status.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        TemperatureStatus GetMostRecent();
        /// <summary>
        /// Gets the readings since days ago.
        /// </summary>
        /// <param name="days">The days.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<DateTime, decimal> GetReadingsSince(int days);
        /// <summary>
        /// Gets the readings in a perioid.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<DateTime, decimal> GetReadingsInRange(DateTime start, DateTime end);
    }
}
