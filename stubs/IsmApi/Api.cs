// Stand-in for the Bentley ISM API 8.0, which is not available here: own code written from its callers.
// A repository is a JSON file of this stand-in's own format.
using System;

namespace Bentley.Structural.Ism.Api_8_0
{
	public enum IsmLengthUnit { Millimeter, Meter }
	public enum IsmForceUnit { Newton, Kilonewton }
	public enum IsmMassUnit { Kilogram }
	public enum IsmAngleUnit { Degree, Radian }
	public enum IsmTemperatureUnit { Kelvin }
	public enum IsmUserUnits { IsmUnitsDecimalMillimeterToModel }

	public static class IsmEntryPoint
	{
		public static IIsmApi GetIsmApi() => new IsmApi();
	}

	public interface IIsmApi
	{
		void SetApiUnits(IsmLengthUnit length, IsmForceUnit force, IsmMassUnit mass, IsmAngleUnit angle, IsmTemperatureUnit temperature);
		void SetApplicationName(string name);
		void SetUserUnits(IsmUserUnits units);
		IIsmModel ReadRepository(string path, object arg1, object arg2, object arg3);
		IIsmModel CreateModel();
		void CreateRepository(string path, IIsmModel model, string description);
	}

	internal sealed class IsmApi : IIsmApi
	{
		readonly Units units = new Units();
		string applicationName = "";
		IsmUserUnits userUnits; // only recorded

		public void SetApiUnits(IsmLengthUnit length, IsmForceUnit force, IsmMassUnit mass, IsmAngleUnit angle, IsmTemperatureUnit temperature)
		{
			// Angles and temperatures are recorded only: no stored value is an angle or a temperature,
			// and a thermal expansion coefficient per kelvin is the same in every unit offered.
			units.Length = length == IsmLengthUnit.Millimeter ? 1000 : 1;
			units.Force = force == IsmForceUnit.Kilonewton ? 0.001 : 1;
			units.Mass = 1;
		}
		public void SetApplicationName(string name) => applicationName = name;
		public void SetUserUnits(IsmUserUnits units) => userUnits = units;
		public IIsmModel CreateModel() => new IsmModel();
		public IIsmModel ReadRepository(string path, object arg1, object arg2, object arg3) => Repository.Read(path, units);
		public void CreateRepository(string path, IIsmModel model, string description) => Repository.Write(path, model, description, applicationName, units);
	}

	/// <summary>API units per SI unit (1000 for millimetres). The file holds SI values.</summary>
	internal sealed class Units
	{
		public double Length = 1, Force = 1, Mass = 1;

		// Factor >= 1 multiplies and a factor < 1 divides by its inverse, so that 1000 and 1e6 stay exact.
		static double Scale(double v, double factor, int power)
		{
			for (int i = 0; i < Math.Abs(power); i++)
			{
				bool mul = (factor >= 1) == (power > 0);
				double k = factor >= 1 ? factor : Math.Round(1 / factor);
				v = mul ? v * k : v / k;
			}
			return v;
		}
		/// <summary>SI value to API units, for a quantity length^l force^f mass^m.</summary>
		public double ToApi(double si, int l, int f = 0, int m = 0) => Scale(Scale(Scale(si, Length, l), Force, f), Mass, m);
		public double ToSi(double api, int l, int f = 0, int m = 0) => Scale(Scale(Scale(api, Length, -l), Force, -f), Mass, -m);
	}
}
