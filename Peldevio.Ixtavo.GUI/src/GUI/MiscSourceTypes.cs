namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// An enumeration for the different types of misc sources that there are
	/// </summary>
	public enum MiscSourceTypes
	{
        /// <summary>
        /// No misc source specified.
        /// </summary>
		None,

        /// <summary>
        /// A Digital Audio Tape device.
        /// </summary>
		DAT,

        /// <summary>
        /// An audio cassette recorder.
        /// </summary>
		Tape,

        /// <summary>
        /// An MD player/recorder.
        /// </summary>
		MiniDisc,
	};
}
