namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TProductType.
	/// Nothant be moved any where less common as this breaks compatibility with older
	/// source definition files.
	/// </summary>
	public enum TProductType : int
	{
		CD_Player,
		Controller,
		Tuner,
		Audio_Server,
		Turntable,
		Laser_Disc_Player,
		Cable_Digital_Satellite_Decoder,
		Tape_Recorder,
		TV,
		VCR,
		DVD_Player,
		Mini_Disc_Player
	}
}
