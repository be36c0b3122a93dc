/*
 * Plain public fields describing a machine's processors and total physical memory; nothing here
 * fills them.
 */
namespace BrameVan.Portable.GridAPI
{
    public class StaticSystemInfo
    {
        public int Processors;

        public int ProcessorClockSpeedMHz;

        public string ProcessorIdentifer;

        public string ProcessorName;

        public string ProcessorVendor;

        public long TotalPhysicalMemory;
    }
}
