using System;
using System.Collections.Generic;

namespace DalnoVelWrapper
{
	//! Main class of CO-ordinate Mapping software 
	public class EditorMapFile
	{
		//! The squarness array size
		public int						SQUARNESS_SIZE;

		//! The map parsed correctly or not
		public bool					readingSucceed;

		//! Determine which new Mapfile type
		public int						mapFileType;

		//! The Dea Map file type
		public EDeaMapFileType			m_deaMapType;

		//! Map file version
		public double					version;

		public double					calibrationFileversion;

		//! Parameters from Gridgraph for further use
		public List<string>	deaMapHeader;

		//! Used machine number from machine
		public string					machineNum;

		//! The dongle number under which the map was calibrated
		public string					calibrationDongleNum;

		//! Date and time when the map is created
		public string					calibrationDate;

		//! Name of the calibrator
		public string					calibratorName;
		
		//! BIN file path
		public string					mapFilePath;
		
		//! Used to activate (true)deactivate (false)the Mapfile for Measurement process
		public bool					mapActivate;
		
		//! Used to activate (true) deactivate (false) the check for an existing reference sphere
		public bool					referenceSphereAvailable;
		
		//! Used for determine a nikon machine from within the standard type.
		public string					nikonMachineType;
		
		//! Used for determine a solberia machine from within the standard type.
		public ESolberiaMachineType		machineType;
		//! Used for determine a PcDmis machine .
		public EPcDmisMachineType		pcDmismachineType;
		
		//! VectorMap can be used for StandardMachine matrix
		public readonly VectorMap				machineKinematics;
		
		//! The X of sphere defines the position of sphere in the working volume of a machine
		public double					xSpherePosition;

		//! The Y of sphere defines the position of sphere in the working volume of a machine
		public double					ySpherePosition;

		//! The Z of sphere defines the position of sphere in the working volume of a machine
		public double					zSpherePosition;
		
		//! array of squarness
		public double[]			squarness;
		
		//! Array of operations
		public double[][]			operationFactors;

		//! Solberia Constant Parameters
		public SolberiaSolid[]	solberiaConstants;
		
		//! Mitutoyo extra parameters
		public double[,]	mitutoyoExtraParameters;
		
		//! Array of Measurement Machine Objects
		public MeasurementMachineData[] axisOperation;

		//! Contains: Gantry-Value, unknown
		public List<double>			unKnownValue;

		//! Contains: unknown undocumented string within the wzm file
		public string					unKnownString;

		//! Nikon control key value
		public int						key;

		//! Nikon dongle key value
		public double					dongle;

		//! Unknown values
		public List<double>			sync;

		//! k offset of Datum point of machine ("0" on measuring machine tape) in x from the  Datum of the measuring machines zero position
		public double xKos;

		//! k offset of Datum point of machine ("0" on measuring machine tape) in y from the  Datum of the measuring machines zero position
		public double yKos;

		//! k offset of Datum point of machine ("0" on measuring machine tape) in z from the  Datum of the measuring machines zero position
		public double zKos;

		//! rotation point offset from Datum of the machines x-axes
		public double xRotationPointOffeset; 

		//! rotation point offset from Datum of the machines y-axes
		public double yRotationPointOffeset; 

		//! rotation point offset from Datum of the machines z-axes
		public double zRotationPointOffeset; 				

		//! Header + param + duplexRotation + rotationPoint from a binMap
		public SolberiaBinMapFile		binMapFile;
		
		//OEM identifier of the map file
		public string					oemId;

		public string					mapId;
		
		public string					buildOn;

		//! Machine kinematic type
		public int						kinematic;

		//! A pitch is the gradient of a slide, expressed by the rise divided by the base
		public double					pitch;

		//! A roll is a device component twists about its direction of movement
		public double					roll;

		//! A tilt is a component axis direction is changed angularly (tilted) from its assumed alignment
		public double					Tilt;
		
		public double					bend2;
		
		public double					bend3;
		
		//! Array that would be used to read Positive, Negative and Y data 
		public List<double>			bandingRN;
		public List<double>			bandingRP;
		public List<double>			bandingY;

		//! Machine origin
		public List<double>			machineOrigin;

		//! From bin it is true or not
		public bool					axisSyncExist;

		//! Start Position of axis W
		public double					startPositionAxisW;

		//! Step size of axis W
		public double					stepSizeAxisW;

		public List<double>			caaOffset;
		public List<double>			refVectorCaa;
		public List<double>			machineVolume;

		public ArmParametersList		armParametersList;

		/// <summary>
		/// These are readonly, so the Vector instances are created once in the constructor and
		/// never replaced.
		/// </summary>
		public readonly Vector			scalFactor;
		public readonly Vector			resolution;

		public double					posLimit_x;
		public double					posLimit_y;
		public double					posLimit_z;

		public int						sheffieldSerialNumber;

		public string[]				ExtraStrings;

		public double[]				home;

		public int[]					mitutoyoKinematicsParameters;

		/*-------------------------------------------------------------------------------------------------------*/
		//! Constructor
		public EditorMapFile()
		{
			// Squareness is stored as three values by default.
			SQUARNESS_SIZE							= 3;

			//! The Dea Map file type
			m_deaMapType							= EDeaMapFileType.EUndefined;

			//! All maps are activated by default
			mapActivate								= true;

			//! All maps has a referencesphere by default
			referenceSphereAvailable				= true;
			
			//! Machine Type
			machineType								= ESolberiaMachineType.EStandard;

			//! PcDmisMachine Type
			pcDmismachineType						= EPcDmisMachineType.BridgeMachine;
			
			//! Some Machine specific datas 
			machineKinematics						= new VectorMap();
			// The default kinematics order is X=3, Y=1, Z=2; the header notes this mapping for
			// swapping AXIS3 and AXIS2 on wzm machines.
			machineKinematics.X					= 3.0;
			machineKinematics.Y					= 1.0;
			machineKinematics.Z					= 2.0;

			//! Sphere X-Position on Machine Bed
			xSpherePosition							= 0.0;
			ySpherePosition							= 0.0;
			zSpherePosition							= 0.0;
			
			//! Key for Paswword protected bin file
			key										= 0;
			//! Dongle nmbr for Paswword protected bin file
			dongle									= 0.0;
			
			//! Kos values
			xKos									= 0.0;
			yKos									= 0.0;
			zKos									= 0.0;

			//! Rotation point offset values
			xRotationPointOffeset					= 0.0;
			yRotationPointOffeset					= 0.0;
			zRotationPointOffeset					= 0.0;

			//! Default machine type
			kinematic								= 213;

			//! Solberia data for machining
			pitch									= 0.0;
			roll									= 0.0;
			Tilt									= 0.0;
			bend2									= 0.0;
			bend3									= 0.0;

			//! Set to "false" initially
			axisSyncExist							= false;

			//! Axis W & Axis C Datas
			startPositionAxisW						= 0;
			stepSizeAxisW							= 0;

			scalFactor								= new Vector();
			resolution								= new Vector();
		}
	}
	/*--------------------------------------------------------------------------------------------------*/
}
