namespace DigitalRuby.LightningBolt
{
    /// <summary>
    /// Some example animations
    /// </summary>
    public enum LightningBoltAnimationMode
    {
        /// <summary>
        /// No animation
        /// </summary>
        None,

        /// <summary>
        /// Random points in the bolt are affected
        /// </summary>
        Random,

        /// <summary>
        /// Points are evenly animated
        /// </summary>
        Loop,

        /// <summary>
        /// Points are evenly animated, alternating from 0 to 5 and 5 to 0
        /// </summary>
        PingPong
    }
}
