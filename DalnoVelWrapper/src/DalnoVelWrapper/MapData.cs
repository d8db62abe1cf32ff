using System;
using System.Collections.Generic;

namespace DalnoVelWrapper
{
	/// <summary>
	/// Only deviation is created by the constructor; every other list stays null until a caller
	/// assigns it, so ClearData and the other averages throw on a fresh instance.
	/// </summary>
	public class MeasurementAxisData
	{
		// Axis Position 
		public double position;

		// CMM Reading
		public List<double> cmmReading;

		// Instrument Reading
		public List<double> instrumentReading;

		// Deviation for compensation calculation
		public List<double> deviation;

		// Interpolated sloped data (deviation + slope)
		public List<double> slopedData;

		// Verify value
		public double verify;

		// Sloped Verify value
		public double slopedVerify;

		// State information if a point was measured or not
		public List<bool> measured;

		// DataQuality info 
		public List<EDataQuality> dataQuality;

		// Temperature
		public List<double> airTemperature;

		// AirPressure
		public List<double> airPressure;

		// MaterialTemperature
		public List<double> materialTemperature;

		// MaterialTemperature2
		public List<double> materialTemperature2;

		// MaterialTemperature3
		public List<double> materialTemperature3;

		// Level Measurement
		public List<double> levelMeasurement;

		// Level Reference
		public List<double> levelReference;
		/*---------------------------------------------------------------------------------*/
		// Construct
		public MeasurementAxisData()
		{
			position						= 0.0;
			verify							= 0.0;
			slopedVerify					= 0.0;
			deviation						= new List<double>(); 
		}
		/*---------------------------------------------------------------------------------*/
		//! Calculate the average value of all deviations
		public double Average()
		{
			double average = 0.0;

			foreach (double dev in deviation)
			{
				average += dev;
			}
			// An empty deviation list divides 0.0 by zero and yields NaN rather than throwing; for
			// example deviations 1.0, 2.0 and 3.0 give 6.0 / 3 = 2.0.
			average /= deviation.Count;
			return average;
		}
		/*---------------------------------------------------------------------------------*/
		//! Calculate the average value of all sloped data
		public double SlopAverage()
		{
			double average = 0.0;

			foreach (double slope in slopedData)
			{
				average += slope;
			}
			// slopedData is not created by the constructor, so this throws on null, and an empty
			// list gives NaN.
			average /= slopedData.Count;
			return average;
		}
		/*---------------------------------------------------------------------------------*/
		//! Calculate the Temperature average
		public double AirTemperatureAverage()
		{
			double average = 0.0;

			foreach (double temperature in airTemperature)
			{
				average += temperature;
			}
			// An empty list gives NaN; a null list throws before this point.
			average /= airTemperature.Count;
			return average;
		}
		/*---------------------------------------------------------------------------------*/
		//! Calculate the AirPressure average
		public double AirPressureAverage()
		{
			double average = 0.0;

			foreach (double pressure in airPressure)
			{
				average += pressure;
			}
			average /= airPressure.Count;
			return average;
		}
		/*---------------------------------------------------------------------------------*/
		//! Calculate the MaterialTemperature average
		public double MaterialTemperatureAverage()
		{
			double average = 0.0;

			foreach (double materialTemp in materialTemperature)
			{
				average += materialTemp;
			}
			average /= materialTemperature.Count;
			return average;
		}
		/*---------------------------------------------------------------------------------*/
		//! Calculate the MaterialTemperature2 average
		public double MaterialTemperature2Average()
		{
			double average = 0.0;

			foreach (double materialTemp2 in materialTemperature2)
			{
				average += materialTemp2;
			}
			average /= materialTemperature2.Count;
			return average;
		}
		/*---------------------------------------------------------------------------------*/
		//! Calculate the MaterialTemperature3 average
		public double MaterialTemperature3Average()
		{
			double average = 0.0;

			foreach (double materialTemp3 in materialTemperature3)
			{
				average += materialTemp3;
			}
			average /= materialTemperature3.Count;
			return average;
		}
		/*---------------------------------------------------------------------------------*/
		//! Clears the Lists
		public void ClearData()
		{
			// Every list must already be assigned, or the first null one throws and leaves the
			// lists after it uncleared; position is deliberately left unchanged.
			cmmReading.Clear();
			instrumentReading.Clear();
			deviation.Clear();
			slopedData.Clear();
			verify = 0.0;
			slopedVerify = 0.0;
			measured.Clear();
			dataQuality.Clear();
			airTemperature.Clear();
			airPressure.Clear();
			materialTemperature.Clear();
			materialTemperature2.Clear();
			materialTemperature3.Clear();
			levelMeasurement.Clear();
			levelReference.Clear();
		}
	}

	//! Contain the affect on a direction on each axis
	public class VectorMap
	{
		// X affect 
		public double	X;											// X "influence on" Vector

		// Y affect 
		public double	Y;											// Y "influence on" Vector

		// Z affect 
		public double	Z;											// Z "influence on" Vector

		//! Constructor
		public VectorMap()
		{
			X = 0.0;
			Y = 0.0;
			Z = 0.0;
		}
	}

	/// <summary>
	/// Each field keeps raw bytes from the binary map file; any conversion into EditorMapFile
	/// values is done elsewhere.
	/// </summary>
	public class SolberiaBinMapFileHeader
	{
		//! This is our file format
		public byte[] version;
		
		//! Calibration file version 
		public byte[] calibrationFileVersion;
		
		//! Calibration file needed yes/no and create date/time
		public byte[] calibrationDate;

		//! Unknown value1
		public byte[] unKnownValue1;

		//! Unknown value2
		public byte[] unKnownValue2;

		//! Unknown value3
		public byte[] unKnownValue3;

		//! Unknown value4
		public byte[] unKnownValue4;

		//! Unknown value5
		public byte[] unKnownValue5;

		//! Used machine number from machine
		public byte[] machineNumber;

		//! Used machine for swap wzm machine AXIS3->AXIS2 -> MachineKinematics.z
		public byte[] machineKinematicsZ;

		//! Used machine for swap wzm machine AXIS3->AXIS2 -> MachineKinematics.Y
		public byte[] machineKinematicsY;

		//! Used machine for swap wzm machine AXIS3->AXIS2 -> MachineKinematics.X
		public byte[] machineKinematicsX;

		//! Machine type
		public byte[] machineType;

		//! Used to activate (true)deactivate (false)the Mapfile for Measurement process
		public byte[] mapActivation;

		//! Used to activate (true) deactivate (false) the check for an existing reference sphere
		public byte[] refSphereEnable;

		//! KOS
		public byte[] refSphereX;

		//! KOS
		public byte[] refSphereY;

		//! KOS
		public byte[] refSphereZ;

		//! Key used for an external access to this machine
		public byte[] key;

		//! The machine dongle nmbr
		public byte[] dongle;
	}

	public class SolberiaBinMapFileSquareness
	{
		//! Squareness data
		public byte[] squarenessData;

		//! The title of the given squareness
		public byte[] squarenessTitle;
	}

	public class SolberiaBinMapParam
	{
		//! The parameter name read from file
		public byte[] paramName;

		//! Unknown values
		public byte[] unKnownValue;

		//! the scale/nominal/verify constants  known as X, Y, Z -> 0, 1, 2
		public byte[] axisConstant1;
		/// <summary>
		/// Together with axisConstant1 these hold the X, Y and Z constants, at index 0, 1 and 2.
		/// </summary>
		public byte[] axisConstant2;
		public byte[] axisConstant3;

		//! Step size
		public byte[] stepSize;

		//! Start point
		public byte[] startPoint;
		
		//! Number of steps
		public byte[] numberOfSteps;

		//! Step values
		public List<string> stepValue;
	}

	public class SolberiaBinSolidParams
	{
		//! The activate Flag for the Solberia constants.
		public byte[] solidEnable;

		//! A list of unknown values.
		public string[] solidParam;
	}

	public class SolberiaBinDuplexRotation
	{
		public byte[] xCos;
		public byte[] yCos;
		public byte[] zCos;
	}

	public class SolberiaBinRotationPoint
	{
		public byte[] xOffset;
		public byte[] yOffset;
		public byte[] zOffset;
	}

	/// <summary>
	/// Header, squareness, parameter, solid, duplex rotation and rotation point sections of one
	/// binary map; no member is set by default.
	/// </summary>
	public class SolberiaBinMapFile
	{
		public SolberiaBinMapFileHeader fileHeader;
		public SolberiaBinMapFileSquareness[] squareness;
		public List<SolberiaBinMapParam> mapParam;
		public List<SolberiaBinSolidParams> solidParams;
		public SolberiaBinDuplexRotation duplexRotation;
		public SolberiaBinRotationPoint rotationPointOffset;
	}

	public class SolberiaSolid
	{
		//! Describes whether this solid is active or not
		public bool solidEnable;

		//An unknown coefficient of the solid. May be the NOMINAL bending value
		public double bendingValue;

		//An unknown coefficient of the solid. May be the SCALE nominal value
		public double nominalValue;

		//The unknown coefficients of the solid
		public double[] solidParams;

		//Unknown values
		public readonly List<double> unKnownValue;
		
		//Construct
		public SolberiaSolid()
		{
			solidEnable		= false;
			bendingValue	= 0.0;
			nominalValue	= 0.0;
			unKnownValue	= new List<double>(); 
		}
	}

	public class MeasurementMachineData
	{
		// No. of Axis steps
		public double	axisSteps;

		// Axis Length
		public double	axisLength;

		// Axis measured Stepsize
		public double	measStepSize;

		// Scale Coefficent 
		public double	scaleCoeff;

		// MeasurementAxisData class instances
		public List<MeasurementAxisData> dataItem;

		// Start Position of axis
		public double	axisStart;
		// name like "Axis1"
		public string operationName;

		/// <summary>
		/// dataItem and operationName stay null after construction; axisSteps is a double even
		/// though it counts steps.
		/// </summary>
		public MeasurementMachineData()
		{
			axisSteps			= 0;
			axisLength			= 0.0;
			measStepSize		= 0.0;
			scaleCoeff			= 0.0;
			axisStart = 0.0;
		}
	}

	public class ArmParameterData
	{
		// Arm Parameter Name
		public string parameterName;

		// Arm Parameter Axis
		public EAXIS_MAP parameterAxis;

		// Arm Parameter Index
		public int parameterIndex;

		// Arm Parameter General Data
		public string generalData;

		// Arm Parameter Axis Data
		public List<double> axisData;

		// Arm Parameter General Data Values
		public List<double> generalDataValues;
	}

	public class ArmParametersList
	{
		// Arm Parameters
		public List<ArmParameterData> armParameterData;
	}
}
