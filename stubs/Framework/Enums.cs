// Stand-in for the instrument-framework host program: the enums that the plug-in uses.
using System;

namespace NationalInstruments.InstrumentFramework
{
    public enum AttributeAccessBehavior
    {
        ReadWrite,
        MonitorModeReadOnly,
        AlwaysReadOnly
    }

    [Flags]
    public enum UpdateBehavior
    {
        None = 0,
        Immediate = 1,
        ImmediateWhileTaskIsActive = 2,
        UpdateOnConfigure = 4,
        SingleInitialization = 8,
        ConfigurationChange = 16,
        SinceResetDuringMonitorMode = 32,
        ReconfigureInstrument = 64
    }

    public enum EnumControlType
    {
        List,
        Toggle,
        ComboBox,
        Binding,
        DropDownList
    }

    public enum BooleanControlType
    {
        Button,
        Checkbox
    }

    public enum DeviceType
    {
        Counter
    }

    public enum DevicePresence
    {
        Present,
        NotPresent
    }

    public enum DeviceConnectionMode
    {
        Local
    }

    [Flags]
    public enum ViewType
    {
        None = 0,
        Graph = 1,
        Table = 2,
        Config = 4
    }

    public enum StartupBehavior
    {
        DoNotStart,
        StartIfNeeded
    }

    public enum MonitorMode
    {
        Frequency
    }
}

namespace NationalInstruments.InstrumentFramework.Timing
{
    public enum TimingType
    {
        None,
        SampleClock
    }

    public enum TimingMode
    {
        Continuous,
        Finite
    }

    public enum Direction
    {
        Input,
        Output
    }
}

namespace NationalInstruments.Controls
{
    [Flags]
    public enum NumericTextBoxInteractionModes
    {
        None = 0,
        ArrowKeys = 1,
        ButtonClicks = 2,
        ScrollWheel = 4,
        TextInput = 8,
        InteractionWithoutSpinner = ArrowKeys | ScrollWheel | TextInput,
        EditableNumericWithValidation = 16 | TextInput
    }
}

namespace NationalInstruments.Shell
{
    public enum UserAddableState
    {
        Addable,
        NotAddable
    }
}

namespace NationalInstruments.Core
{
    public enum CodeReadiness
    {
        Release,
        Preview
    }
}
