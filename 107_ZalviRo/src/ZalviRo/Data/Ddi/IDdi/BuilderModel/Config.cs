/*
 * Holds the builder model file path and the datasource name for one named configuration. It reads
 * and writes them as keys in the section named after that configuration in the ini file. In both
 * directions the base class handles its own settings first.
 */
using System;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel
{
	public class Config : Config<ReadWriteConfigWithIni>
	{
		public Config()
		{
		}

		public Config(string configurationName) : base(configurationName)
		{
		}

		#region Constants

		public const string INI = "ddiBuilderModel.ini";
		public const string GeneralSection = "General";

		#endregion

		#region Properties

		public string BuilderModelFile { get; set; }

		public string Datasource { get; set; }

		#endregion

		#region Methods

		#region Configuration

		public override void ReadConfig(string configurationName)
		{
			base.ReadConfig(configurationName);

			IReadWriteConfig readWriteConfig = new ReadWriteConfigWithIni(INI);
			
            // A missing key reads as empty, and the value is trimmed, so ' a.mdl ' is stored as
            // 'a.mdl'. WriteConfig writes the property values back as they stand.
            BuilderModelFile = readWriteConfig.GetProfileString(configurationName, "BuilderModelFile", "").Trim();
            
            Datasource = readWriteConfig.GetProfileString(configurationName, "Datasource", "").Trim();
		}

		public override void WriteConfig(string configurationName)
		{
			base.WriteConfig(configurationName);

			IReadWriteConfig readWriteConfig = new ReadWriteConfigWithIni(INI);
			
            readWriteConfig.WriteProfileString(configurationName, "BuilderModelFile", BuilderModelFile);                      
            readWriteConfig.WriteProfileString(configurationName, "Datasource", Datasource);                                
		}

		/// <summary>
		/// Gives the base class the same ini file that ReadConfig and WriteConfig open directly.
		/// </summary>
		protected override string getIniFileName()
		{
			return INI;
		}
		#endregion

		#endregion
	}
}
