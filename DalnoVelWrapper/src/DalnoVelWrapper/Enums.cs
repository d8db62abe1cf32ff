namespace DalnoVelWrapper
{
	//! The controller or map format. The numbers are the native E_MapType's, and the program's
	//! ControllersList is cast to them: Solberia 1, Nikon 2, EasyCMM 3, B&S 4, Hexagon 6,
	//! Mitutoyo 7, Zeiss Y 10, Zeiss CAA 11, Sheffield 13, Renishaw 14.
	public enum ControllerType
	{
		Undefined				= 0,
		Solberia				= 1,
		Nikon					= 2,
		EasyCmm					= 3,
		EHexagonBSDEA			= 4,
		C5						= 5,
		eCtHexagon				= 6,
		Mitutoyo				= 7,
		EZeissY					= 10,
		EZeissCAA				= 11,
		Shef					= 13,
		Renishaw				= 14,
		MitutoyoC,
		LkSolberia,
		Mixed,
		Fantom,
		DoubleLk,
		VW63,
		VW64,
		Qisda,
		Sucofind,
		Elmos,
		Mirror,
		External,
		FolderMap,
		MapFile,
		Canvas,
		CMM_C3,
		DEA_B3C,
		UC_100,
		eCtRenishawTuboscale,
		eCtMitutoyoQuickVision,
		eCtMitutoyoQuickScope,
		eCtLkEncoder,
		eCtGapsGages,
		eCtZeissCalypso,
		eMitutoyoQS44Y
	}

	//! The link used to reach the controller; the numbers are the native EXpertConnectionType's.
	public enum ConnectionType
	{
		NOT_INIT				= 0,
		EConnectionTypeTCPIP_DC	= 1,
		Rs232					= 2,
		Ftp						= 3,
		Ftp2					= 4,
		MitutoyoFtp				= 5,
		UC400					= 6,
		Zeiss					= 7
	}

	//! The Dea Map file type; with DeaDual operations 18-23 hold the second arm
	public enum EDeaMapFileType
	{
		EUndefined,
		DeaDual
	}

	//! Solberia machine kind within the standard type
	public enum ESolberiaMachineType
	{
		EStandard
	}

	//! PC-DMIS machine layout
	public enum EPcDmisMachineType
	{
		BridgeMachine
	}

	//! Quality flag of a measured point
	public enum EDataQuality
	{
	}

	//! The axis an arm parameter belongs to
	public enum EAXIS_MAP
	{
	}

	//! Progress of a native operation; returning false asks the operation to stop.
	public delegate bool ProgressBarCB(int currentPercentage, string currentLabel);
}
