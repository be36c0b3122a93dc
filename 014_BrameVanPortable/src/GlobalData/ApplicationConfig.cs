/*
 * Configuration model read from XML under the root element "AppConfig": a log level, a simulator
 * switch and a nested "SimulatorConfig" element with the simulation settings.
 */
using BrameVan.Portable.Utils;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    [XmlRoot("AppConfig")]
    public class ApplicationConfig
    {
        public LogLevels LogLevel { get; set; }

        public bool EnableSimulator { get; set; }

        [XmlElement("SimulatorConfig")]
        public SimulatorConfig SimulatorConfigObj { get; set; }
    }

    public class SimulatorConfig
    {
        private int tickInternal;
        public int TotalSimulationTime { get; set; }
        public int TickInternval
        {
            get => tickInternal;
            set
            {
                // Any tick value of 10 or less, including zero and negatives, is replaced by 1000.
                // So 5 reads back as 1000 while 11 stays 11, and XmlSerializer also goes through
                // this setter.
                if (value <= 10)
                {
                    tickInternal = 1000;
                }
                else
                {
                    tickInternal = value;
                }
            }
        }
        public string CcyPairs { get; set; }
        public bool AlternateBuySell { get; set; }
    }
}
