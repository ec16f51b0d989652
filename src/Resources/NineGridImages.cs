using System.Windows;
using System.Windows.Media;
using NationalInstruments.Core;

namespace NationalInstruments.InstrumentFramework.CounterInput.Resources
{
    /// <summary>
    /// Nine Grid Image resources from this assembly's resources/ninegridimages directory.
    /// </summary>
    public class NineGridImages
    {
		/// <summary>
		/// Static-only holder; the private constructor keeps instances from being created.
		/// </summary>
		private NineGridImages()
		{
		}
		/// <summary>
        /// Get a <see cref="NineGridData"/> from the specified URI.
        /// </summary>
        /// <param name="name">The name of the NineGridData to load.</param>
        /// <returns>The loaded NineGridData, or <see langword="null"/> if the Nine Grid does not exist.</returns>
        public static NineGridData GetResource(string name)
        {
            // FromUri yields null when the grid cannot be loaded, and the caller gets that null
            // back unchanged.
            NineGridData data = NineGridData.FromUri(ResourceHelpers.MakeResourceUri(typeof(NineGridImages), name));
            if(data == null)
            {
            return null;
        }
            // Stretch on both axes lets the nine-grid image fill whatever area the host gives it;
            // this is set on every load, overriding any alignment stored in the resource.
            data.HorizontalAlignment = HorizontalAlignment.Stretch;
			data.VerticalAlignment = VerticalAlignment.Stretch;
            return data;
		}

    /// <summary>Relative resource source path for counterinput_40x40</summary> 
    public const string counterinput_40x40Source = "resources/ninegridimages/counterinput_40x40.xml"; 

    /// <summary>Gets the resource nine grid image counterinput_40x40</summary>
    public static NineGridData counterinput_40x40
    {
        // Each read loads a new NineGridData, so callers that change alignment or other fields do
        // not affect later reads.
        get { return GetResource(counterinput_40x40Source); }
    }
    /// <summary>Relative resource source path for counterinput_16x16</summary> 
    public const string counterinput_16x16Source = "resources/ninegridimages/counterinput_16x16.xml"; 

    /// <summary>Gets the resource nine grid image counterinput_16x16</summary>
    public static NineGridData counterinput_16x16
    {
        get { return GetResource(counterinput_16x16Source); }
    }
    /// <summary>Relative resource source path for counterinput_255x100</summary> 
    public const string counterinput_255x100Source = "resources/ninegridimages/counterinput_255x100.xml"; 

    /// <summary>Gets the resource nine grid image counterinput_255x100</summary>
    public static NineGridData counterinput_255x100
    {
        get { return GetResource(counterinput_255x100Source); }
    }
    /// <summary>Relative resource source path for counterinput_dropdown_16x16</summary> 
    public const string counterinput_dropdown_16x16Source = "resources/ninegridimages/counterinput_dropdown_16x16.xml"; 

    /// <summary>Gets the resource nine grid image counterinput_dropdown_16x16</summary>
    public static NineGridData counterinput_dropdown_16x16
    {
        get { return GetResource(counterinput_dropdown_16x16Source); }
    }
    /// <summary>Relative resource source path for counterinput_24x24</summary> 
    public const string counterinput_24x24Source = "resources/ninegridimages/counterinput_24x24.xml"; 

    /// <summary>Gets the resource nine grid image counterinput_24x24</summary>
    public static NineGridData counterinput_24x24
    {
        get { return GetResource(counterinput_24x24Source); }
    }
 }
}
