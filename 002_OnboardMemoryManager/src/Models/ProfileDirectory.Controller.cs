namespace OnboardMemoryManager.Models
{
    public partial class ProfileDirectory
    {
        /// <summary>
        /// The controller that reads and writes this directory on the device; a save goes through
        /// it.
        /// </summary>
        public Controllers.ProfileDirectory Controller { get; set; }
    }
}
