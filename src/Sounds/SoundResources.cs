namespace RSSTray.Sounds
{
    /// <summary>
    /// Sounds that mark the program's work.
    /// </summary>
    class SoundResources
    {
        public static void playFeedSearchStartSound()
        {
            System.Media.SystemSounds.Asterisk.Play();
        }
    }
}
