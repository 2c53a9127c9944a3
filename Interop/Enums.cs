namespace VALVINOR.Adi.Interop
{
    public enum FirmwareValue
    {
        SystemBiosVersion
    }

    /// <summary>
    /// The USB ports of the selected panel; they are consecutive, so ADI_HW_USB0 + n is port n.
    /// </summary>
    public enum HardwareValue
    {
        ADI_HW_USB0,
        ADI_HW_USB1,
        ADI_HW_USB2,
        ADI_HW_USB3,
        ADI_HW_USB4
    }

    public enum WatchdogValue
    {
        WatchdogMinimalTime,
        WatchdogMaximalTime
    }

    /// <summary>
    /// ModelNumber, HardwareRevision and SerialNumber are strings, CompatibilityId and
    /// ParentCompatibilityId are ushort, the other IDs uint.
    /// </summary>
    public enum ModuleFactoryValue
    {
        ModelNumber,
        HardwareRevision,
        SerialNumber,
        VendorId,
        ModuleId,
        CompatibilityId,
        ParentModuleId,
        ParentCompatibilityId
    }

    /// <summary>
    /// Time is in hours (float), Counter in cycles (uint); index 0 is power-on, 1 backlight and
    /// 2 UPS on battery.
    /// </summary>
    public enum ModuleStatisticsValue
    {
        Time,
        Counter
    }

    /// <summary>
    /// FanOnTime is in hours (float), FanCycles in cycles (uint).
    /// </summary>
    public enum ModuleFanValue
    {
        FanOnTime,
        FanCycles
    }

    public enum ModuleFirmwareValue
    {
        FpgaVersion
    }

    public enum VoltageValue
    {
        VbatInmV,
        VinInmV,
        WcpuInmV
    }

    /// <summary>
    /// The module slots of the PC, 0 to 15.
    /// </summary>
    public enum ModuleNumber : byte
    {
        Module0,
        Module1,
        Module2,
        Module3,
        Module4,
        Module5,
        Module6,
        Module7,
        Module8,
        Module9,
        Module10,
        Module11,
        Module12,
        Module13,
        Module14,
        Module15
    }

    /// <summary>
    /// The modules of one panel.
    /// </summary>
    public enum PanelModuleNumber : byte
    {
        PanelModule0,
        PanelModule1
    }
}
