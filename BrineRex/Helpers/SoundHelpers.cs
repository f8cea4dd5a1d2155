/*
 * Plays short audio files through Plugin.SimpleAudioPlayer: each method creates a new player,
 * loads one file by name and starts it, keeping no reference to the player.
 */
using Plugin.SimpleAudioPlayer;

namespace BrineRex.Helpers
{
    public class SoundHelpers
    {
        public static void PlayNotificationSound()
        {
            var player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load("Notification.mp3");
            player.Play();
        }

        public static void PlayNewOrderSound()
        {
            var player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load("NewOrder.mp3");
            player.Play();
        }

        public static void PlayNewMessageSound()
        {
            var player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load("NewMessage.mp3");
            player.Play();
        }

        /// <summary>
        /// Follows the same steps as the other methods, although its name has no Play prefix.
        /// </summary>
        public static void LicenseExpireSound()
        {
            var player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load("PrinozoExpires.mp3");
            player.Play();
        }

    }
}
