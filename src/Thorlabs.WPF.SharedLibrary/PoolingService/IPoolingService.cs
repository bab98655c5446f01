namespace Thorlabs.WPF.SharedLibrary.PoolingService
{
    public interface IPoolingService
    {
        /// <summary>
        /// Starts the pooling.
        /// </summary>
        void StartPooling();

        /// <summary>
        /// Stops the pooling.
        /// </summary>
        void StopPooling();

        /// <summary>
        /// Cancels the single pooling.
        /// </summary>
        void CancelSinglePooling();

        /// <summary>
        /// Sets the interval.
        /// </summary>
        /// <param name="interval">The interval.</param>
        void SetInterval(int interval);

        /// <summary>
        /// Releases the resources.
        /// </summary>
        void Dispose();
    }
}
