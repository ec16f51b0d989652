// Stand-in for the instrument-framework host program: view models. Nothing is drawn; each
// view-model attribute records its label, control type, flags, children and the attribute it
// shows, so a pane can be listed as text.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Help;
using NationalInstruments.InstrumentFramework.ViewModel;
using NationalInstruments.InstrumentFramework.ViewModel.ViewModelAttributes;

namespace NationalInstruments.InstrumentFramework
{
    public interface IViewModelAttribute
    {
        string Label { get; }

        IAttribute Attribute { get; }

        Enum ControlType { get; }

        bool IsReadOnly { get; }

        bool ShowInTable { get; set; }

        bool ShowInConfigurationPane { get; set; }

        bool LiveUpdate { get; set; }

        bool ParticipatesInMultiselect { get; set; }

        double ColumnWeight { get; set; }
    }

    public interface IGroupViewModelAttribute : IViewModelAttribute
    {
        IEnumerable<IViewModelAttribute> Children { get; set; }

        IHelpSource HelpSource { get; }
    }

    public static class ViewModelAttributeFactory
    {
        public static IGroupViewModelAttribute CreateGroupViewModelAttribute(string label, bool isDefaultGroup, bool isCollapsed, IAttribute headerAttribute, IHelpSource helpSource)
        {
            return new GroupViewModelAttribute(label, isDefaultGroup, isCollapsed, headerAttribute, helpSource);
        }
    }

    /// <summary>
    /// Creates the view-model attribute that shows an attribute.
    /// </summary>
    public static class ViewModelAttributeExtensions
    {
        public static IViewModelAttribute CreateEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label, EnumControlType controlType = EnumControlType.ComboBox)
        {
            return new ViewModelAttribute(label, attribute, controlType, false);
        }

        public static IViewModelAttribute CreateReadOnlyEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label)
        {
            return new ViewModelAttribute(label, attribute, EnumControlType.ComboBox, true);
        }

        public static IViewModelAttribute CreateDoubleViewModelAttribute(this IDoubleAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label, NumericTextBoxInteractionModes interactionModes = NumericTextBoxInteractionModes.TextInput)
        {
            return new ViewModelAttribute(label, attribute, interactionModes, false);
        }

        public static IViewModelAttribute CreateReadOnlyDoubleViewModelAttribute(this IDoubleAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label = "")
        {
            return new ViewModelAttribute(label, attribute, NumericTextBoxInteractionModes.None, true);
        }

        public static IViewModelAttribute CreateReadOnlyPlotThicknessViewModelAttribute(this IDoubleAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label)
        {
            return new ViewModelAttribute(label, attribute, NumericTextBoxInteractionModes.None, true);
        }

        public static IViewModelAttribute CreateIntegerViewModelAttribute(this IIntegerAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label)
        {
            return new ViewModelAttribute(label, attribute, NumericTextBoxInteractionModes.TextInput, false);
        }

        public static IViewModelAttribute CreateBooleanViewModelAttribute(this IBooleanAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label, BooleanControlType controlType = BooleanControlType.Checkbox)
        {
            return new ViewModelAttribute(label, attribute, controlType, false);
        }

        public static IViewModelAttribute CreateStringViewModelAttribute(this IStringAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label, Func<string, bool> canApply, StringControlType controlType)
        {
            return new ViewModelAttribute(label, attribute, controlType, false) { CanApply = canApply };
        }

        public static IViewModelAttribute CreateReadOnlyStringViewModelAttribute(this IStringAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label, StringControlType controlType)
        {
            return new ViewModelAttribute(label, attribute, controlType, true);
        }
    }

    public interface IChannelViewModel
    {
        IChannel Channel { get; }

        bool IsPlotVisible { get; }
    }

    public interface IInstrumentView
    {
    }

    public interface IInstrumentViewModel
    {
        IEnumerable<ISelectableItemViewModel> SelectableItems { get; }

        IEnumerable<IData> CaptureData { get; }

        bool CanCapture { get; }

        bool SupportsCapture { get; }

        IInstrumentView CreateVisualizationView();

        void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes);
    }

    /// <summary>
    /// Lists a selectable item per channel and keeps the instrument's data store.
    /// </summary>
    public abstract class BaseInstrumentViewModel : IInstrumentViewModel
    {
        protected BaseInstrumentViewModel(IInstrument instrument, ICompositionHost host)
        {
            Instrument = instrument;
            Host = host;
        }

        public IInstrument Instrument { get; }

        public ICompositionHost Host { get; }

        /// <summary>Gets a value indicating whether an attribute change asked for a new layout.</summary>
        public bool LayoutChanged { get; private set; }

        public IEnumerable<ISelectableItemViewModel> SelectableItems =>
            Instrument.Memento.HardwareChannels.Select(channel => channel.CreateSelectableItemViewModel(Instrument)).ToList();

        public abstract IEnumerable<IData> CaptureData { get; }

        public abstract bool CanCapture { get; }

        public abstract bool SupportsCapture { get; }

        protected IDataStore DataStore => Instrument.DataStore;

        public abstract IInstrumentView CreateVisualizationView();

        public virtual void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
            LayoutChanged |= attributes.Intersect(GetAttributesCausingLayoutChange()).Any();
        }

        protected abstract IEnumerable<IAttribute> GetAttributesCausingLayoutChange();
    }
}

namespace NationalInstruments.InstrumentFramework.ViewModel
{
    public enum StringControlType
    {
        TextBox,
        UnderlinedTextBox,
        Swatch
    }

    public interface ISelectableItemViewModel
    {
        IChannel Channel { get; }

        IEnumerable<IViewModelAttribute> Attributes { get; }
    }

    public interface ITableRowViewModel
    {
        IChannel Channel { get; }

        IEnumerable<IViewModelAttribute> Attributes { get; }
    }

    public static class DynamicViewModelAttributeFactory
    {
        public static IViewModelAttribute CreateDynamicDoubleViewModelAttribute(IInstrument instrument, Func<IDoubleAttribute> getAttribute, IGroupViewModelAttribute parent, string label, bool isReadOnly, bool liveUpdate, NumericTextBoxInteractionModes interactionModes)
        {
            return new DynamicViewModelAttribute(label, getAttribute, interactionModes, isReadOnly) { LiveUpdate = liveUpdate };
        }
    }

    public static class SelectableItemViewModelFactory
    {
        public static ISelectableItemViewModel CreateSelectableItemViewModel(IChannel channel, IViewModelAttribute alias, IViewModelAttribute value, IViewModelAttribute function, IViewModelAttribute source, IViewModelAttribute plotColor, IViewModelAttribute plotThickness, IViewModelAttribute plotVisible, IViewModelAttribute minimum, IViewModelAttribute maximum)
        {
            return new SelectableItemViewModel(channel, new[] { alias, value, function, source, plotColor, plotThickness, plotVisible, minimum, maximum }, plotVisible);
        }
    }

    public class TableRowViewModel : ITableRowViewModel
    {
        public TableRowViewModel(IChannel channel, IViewModelAttribute alias, IViewModelAttribute value, IViewModelAttribute source, IEnumerable<IViewModelAttribute> attributes, IViewModelAttribute plotColor, IViewModelAttribute plotThickness, IViewModelAttribute plotVisible)
        {
            Channel = channel;
            Cells = new[] { alias, value, source, plotColor, plotThickness, plotVisible }.Where(cell => cell != null).ToList();
            Attributes = ShownInTable(attributes);
        }

        public IChannel Channel { get; }

        /// <summary>Gets the fixed cells of the row: alias, value, source and plot appearance.</summary>
        public IEnumerable<IViewModelAttribute> Cells { get; }

        public IEnumerable<IViewModelAttribute> Attributes { get; }

        /// <summary>
        /// A table shows only the attributes marked ShowInTable, in groups at any depth.
        /// </summary>
        private static List<IViewModelAttribute> ShownInTable(IEnumerable<IViewModelAttribute> attributes)
        {
            var shown = attributes.Where(attribute => attribute.ShowInTable).ToList();
            foreach (var group in shown.OfType<IGroupViewModelAttribute>())
            {
                group.Children = ShownInTable(group.Children);
            }

            return shown;
        }
    }
}

namespace NationalInstruments.InstrumentFramework.ViewModel.ViewModelAttributes
{
    public class ViewModelAttribute : IViewModelAttribute
    {
        public ViewModelAttribute(string label, IAttribute attribute, Enum controlType, bool isReadOnly)
        {
            Label = label;
            Attribute = attribute;
            ControlType = controlType;
            IsReadOnly = isReadOnly || attribute?.AccessBehavior == AttributeAccessBehavior.AlwaysReadOnly;
        }

        public string Label { get; }

        public virtual IAttribute Attribute { get; }

        public Enum ControlType { get; }

        public bool IsReadOnly { get; }

        public Func<string, bool> CanApply { get; set; }

        public bool ShowInTable { get; set; } = true;

        public bool ShowInConfigurationPane { get; set; } = true;

        public bool LiveUpdate { get; set; }

        public bool ParticipatesInMultiselect { get; set; } = true;

        public double ColumnWeight { get; set; } = 1.0;
    }

    public sealed class DynamicViewModelAttribute : ViewModelAttribute
    {
        private readonly Func<IDoubleAttribute> getAttribute;

        public DynamicViewModelAttribute(string label, Func<IDoubleAttribute> getAttribute, Enum controlType, bool isReadOnly)
            : base(label, null, controlType, isReadOnly)
        {
            this.getAttribute = getAttribute;
        }

        public override IAttribute Attribute => getAttribute();
    }

    public sealed class GroupViewModelAttribute : ViewModelAttribute, IGroupViewModelAttribute
    {
        public GroupViewModelAttribute(string label, bool isDefaultGroup, bool isCollapsed, IAttribute headerAttribute, IHelpSource helpSource)
            : base(label, headerAttribute, null, true)
        {
            IsDefaultGroup = isDefaultGroup;
            IsCollapsed = isCollapsed;
            HelpSource = helpSource;
        }

        public bool IsDefaultGroup { get; }

        public bool IsCollapsed { get; }

        public IHelpSource HelpSource { get; }

        public IEnumerable<IViewModelAttribute> Children { get; set; } = Enumerable.Empty<IViewModelAttribute>();
    }

    public sealed class SelectableItemViewModel : ISelectableItemViewModel, IChannelViewModel
    {
        private readonly IViewModelAttribute plotVisible;

        public SelectableItemViewModel(IChannel channel, IEnumerable<IViewModelAttribute> attributes, IViewModelAttribute plotVisible)
        {
            Channel = channel;
            Attributes = attributes.ToList();
            this.plotVisible = plotVisible;
        }

        public IChannel Channel { get; }

        public IEnumerable<IViewModelAttribute> Attributes { get; }

        public bool IsPlotVisible => ((IBooleanAttribute)plotVisible.Attribute).CurrentValue;
    }
}
