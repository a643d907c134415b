using Teldelix.Combustion.Flow;
using Teldelix.Combustion.Utilities;
using UnityEngine.Audio;

namespace Teldelix.Dalvatia.Flow
{
    /// <summary>
    /// Responsible for setting up the audio system.
    /// </summary>
    internal sealed class SetupAudioFlowStep : FlowStep
    {
        #region Lifecycle

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupAudioFlowStep" /> class.
        /// </summary>
        public SetupAudioFlowStep()
        {
        }

        #endregion Lifecycle

        #region Overridden Methods

        /// <summary>
        /// Called when the flow step has started.
        /// </summary>
        /// <param name='data'>
        /// An array of data that has been packaged in the order the data was added to the flow step.
        /// </param>
        public override void Execute(params object[] data)
        {
            IsRunning = true;

            GameController gameController = SingletonMonoBehaviour<GameController>.Instance;
            // A missing mixer fails the step before the audio manager is initialised, so no saved
            // values are applied and no pools are created.
            AudioMixer masterMixer = gameController.GetAsset<AudioMixer>("Master", GameDefines.Assets.MASTER_AUDIO_MIXER);
            if (masterMixer == null)
            {
                MarkAsFailed();
                return;
            }

            // Initialize.
            gameController.AudioManager.Initialize(gameController.PrefsManager, masterMixer);

            // Load any saved exposed-parameter values.
            string[] exposedParameterNames = new string[]
            {
                "masterVolume",
                "sfxVolume",
                "gameplaySfxVolume",
                "musicVolume"
            };

            foreach (string exposedParameterName in exposedParameterNames)
            {
                // Construct the key from the mixer's name, and the parameter name, concatenated together with a dot.
                string key = masterMixer.name + "." + exposedParameterName;

                float value;
                // A parameter with no saved value is set to 0.
                gameController.PrefsManager.GetFloat(key, out value, 0f);
                gameController.AudioManager.SetFloatValue(exposedParameterName, value);
            }

            // Create predefined channels.
            gameController.AudioManager.CreateAudioSourcePool(
                GameDefines.Audio.Channels.SfxChannel,
                GameDefines.Audio.Pools.SfxPoolSize);

            // One source pool is created per channel, each sized from GameDefines.
            gameController.AudioManager.CreateAudioSourcePool(
                GameDefines.Audio.Channels.GameplaySfxChannel,
                GameDefines.Audio.Pools.GameplaySfxPoolSize);

            gameController.AudioManager.CreateAudioSourcePool(
                GameDefines.Audio.Channels.MusicChannel,
                GameDefines.Audio.Pools.MusicPoolSize);

            MarkAsCompleted();
        }

        #endregion Overridden Methods
    }

} // namespace Teldelix.Dalvatia.Flow
