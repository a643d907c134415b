using Teldelix.Combustion.Internal;

namespace Teldelix.Combustion
{
        /// <summary>
        /// Attached to a program, delay or process in order to measure elapsed time in a high precision way.
        /// </summary>
        public interface ITimer : System.IDisposable
        {
                /// <summary>
                /// Raised as the timer is being disposed, with the timer itself as the argument, so
                /// one handler can serve many timers. Any list or map holding timers should drop
                /// this one here. Once disposed, IsDisposed is true and the timer can no longer be
                /// used for other operations, so nothing should call Start, Pause or Update on it
                /// after this event.
                /// </summary>
                event System.Action<ITimer> Disposing;
                                
                /// <summary>
                /// The ID of this timer instance when it was created.
                /// </summary>
                int ID { get; }

                /// <summary>
                /// The current time of the timer.
                /// </summary>
                float CurrentTime { get; }

                /// <summary>
                /// A boolean value indicating whether or not the timer is running. This value will be <c>false</c>
                /// if it has not been started or if it has been stopped.
                /// </summary>
                bool IsRunning { get; }

                /// <summary>
                /// A boolean value indicating whether or not the timer is paused. This value will be <c>true</c> if
                /// the timer has been paused; or <c>false</c> otherwise.
                /// </summary>
                bool IsPaused { get; }

                /// <summary>
                /// A boolean value indicating whether or not the timer has been disposed of. If a timer is 
                /// disposed of, it can no longer be used for other operations.
                /// </summary>
                bool IsDisposed { get; }

                /// <summary>
                /// Starts the timer at 0.
                /// </summary>
                void Start();

                /// <summary>
                /// Stops the timer at its current time.
                /// </summary>
                void Stop();

                /// <summary>
                /// Reverts the timer to 0, disregarding the state of the timer: if the timer is paused, it is reset
                /// to 0 and remains paused; if the timer is running, it is reset to 0 and restarts.
                /// </summary>
                void Reset();

                /// <summary>
                /// Pauses the timer at its current time if it is running. If it not running, calling this method does nothing.
                /// </summary>
                void Pause();

                /// <summary>
                /// Resumes the timer from its previous time. A paused timer will continue to where it was time
                /// So in theory, the time lapsed while the timer was paused will be negligible.
                /// If the timer has not been paused, calling this method will result in an error.
                /// </summary>
                void Resume();

                /// <summary>
                /// Updates the timer using the specified delta-time value.
                /// </summary>
                /// <param name="deltaTime">The delta-time value to use when updating the timer.</param>
                void Update(ref float deltaTime);
        }

        /// <summary>
        /// Defines the IDs of different types of built-in timers that are built into Combustion.
        /// </summary>
        public enum Timer
        {
                /// <summary>
                /// Represents the ID of the <see cref="LapTimer"/> type.
                /// </summary>
                LapTimer,

                /// <summary>
                /// Represents the ID of the <see cref="CountdownTimer"/> type.
                /// </summary>
                CountdownTimer
        }
}
