using System.Collections.Generic;

using TelviTia.min.Data;
using TelneVia.Usb.Hid;

namespace TelneVia.Ens160Dashboard.Services.Interfaces
{
    /// <summary>
    /// Defines a service interface that can be used to aggregate data values read from the bridge for realtime presentation.
    /// </summary>
    public interface IDataCacheService
    {
        #region Events

        /// <summary>
        /// Defines an event that is triggered when the <c>DataCache</c>'s underlying <c>SeriesBuffer</c> collection has been changed.
        /// </summary>
        event System.EventHandler DataBuffersChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the capacity of all <c>SeriesBuffer</c> instances that are part of the <c>DataCache</c> object.
        /// </summary>
        uint BufferSize { get; }


        #endregion

        #region Methods

        /// <summary>
        /// Gets a read-only list of all <c>SeriesBuffer</c> instances of the <c>DataCache</c> object.
        /// </summary>
        IList<SeriesBuffer<double>> GetDataCacheBuffers();

        /// <summary>
        /// Initialize all <c>SeriesBuffer</c> instances of the <c>DataCache</c> object.
        /// </summary>
        void InitializeDataBuffers(ENS160 deviceInterface);

        /// <summary>
        /// Clears the data buffers and resets internal capture times.
        /// </summary>
        void ClearDataBuffers();

        /// <summary>
        /// Pauses the capturing process of all <c>SeriesBuffer</c> instances that are part of the <c>DataCache</c> object.
        /// </summary>
        void PauseCapturingAll();

        /// <summary>
        /// Starts the capturing process of all <c>SeriesBuffer</c> instances that are part of the <c>DataCache</c> object.
        /// </summary>
        void StartCapturingAll();

        /// <summary>
        /// Stops the capturing process of all <c>SeriesBuffer</c> instances that are part of the <c>DataCache</c> object.
        /// </summary>
        void StopCapturingAll();

        #endregion
    }
}
