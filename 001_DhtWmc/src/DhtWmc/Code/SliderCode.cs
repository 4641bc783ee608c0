/*
 * Binds one slider in the Media Center UI to one numeric property of a DeviceState object, which
 * is found by reflection from the name of the PropEnum value. DevState must be assigned before
 * PropEnum, because the PropEnum setter looks up the value, "Focused" and "Enabled" properties on
 * devState's runtime type. Reading or writing the slider goes straight to that reflected property,
 * and FireChanged then tells the skin to refresh every value derived from it. Changes made to
 * DeviceState elsewhere come back through its PropertyChanged event and turn into the same
 * notifications.
 */
using System.Reflection;
using Microsoft.MediaCenter.UI;

using DhtWmc.Code;

namespace DhtWmc.Code
{
  public class SliderCode:ModelItem
  {
    private DeviceState devState;
    public DeviceState DevState {
      get { return devState; }
      set 
      { 
        // Unsubscribing from the previous DeviceState first means that a replaced object no longer
        // drives this slider's notifications.
        if (null != devState) 
        { 
          devState.PropertyChanged -= new Microsoft.MediaCenter.UI.PropertyChangedEventHandler(devState_PropertyChanged); 
        }
        devState = value; 
        devState.PropertyChanged += new Microsoft.MediaCenter.UI.PropertyChangedEventHandler(devState_PropertyChanged);
      }
    }

    void devState_PropertyChanged (IPropertyObject sender, string property)
    {
      if (property==piParameter.Name) 
      {
        //  something changed outside of Pl2x; tell the parent biz model to refresh its SliderPos here
        //  and tell the skin to update the display and the arrow end caps
        this.FireChanged();
      }
      else  if (property==piEnabled.Name) 
      {
        // update the Enabled part of the ModelItem.FirePropertyChanged(sender,property)
        FirePropertyChanged("Enabled");
      }
    }
 
    private EnumSliderCodeProperty propEnum;
    public EnumSliderCodeProperty PropEnum {
      get { return propEnum; }
      set 
      { 
        // Hook up to this property on the corresponding DeviceState object
        propEnum = value; 
        // For example, CenterWidth looks up the properties CenterWidth, CenterWidthFocused and
        // CenterWidthEnabled. GetProperty returns null for any name that devState's type does not
        // declare.
        string nameParm = propEnum.ToString();  // Parameter name is same as enum value name
        string nameFocused = nameParm + "Focused";
        string nameEnabled = nameParm + "Enabled";
        piParameter = (devState.GetType()).GetProperty(nameParm);
        piFocused = (devState.GetType()).GetProperty(nameFocused);
        piEnabled = (devState.GetType()).GetProperty(nameEnabled);
      }
    }

    private PropertyInfo piParameter;
    private PropertyInfo piFocused;
    private PropertyInfo piEnabled;

    private int thumbTopMargin;
    public int ThumbTopMargin {
      get { return thumbTopMargin; }
      set { thumbTopMargin = value; }
    }

    private double thumbLeftMarginOffset;
    public double ThumbLeftMarginOffset {
      get { return thumbLeftMarginOffset; }
      set { thumbLeftMarginOffset = value; }
    }

    private double thumbLeftMarginStep =1.0;
    public double ThumbLeftMarginStep {
      get { return thumbLeftMarginStep; }
      set { thumbLeftMarginStep = value; }
    }

    public string Label
    {
      get 
      {
        // Any enum value without a case below keeps this fallback text.
        string strLabel = "Unknown Label";
        switch (propEnum)
        {
          case EnumSliderCodeProperty.Dimension:
            {
              strLabel = DhtWmcRes.SH.ParamDimension;
              break;
            }
          case EnumSliderCodeProperty.CenterWidth:
            {
              strLabel = DhtWmcRes.SH.ParamCenterWidth;
              break;
            }
          case EnumSliderCodeProperty.NaturalBassBoost:
            {
              strLabel = DhtWmcRes.SH.ParamBoost;
              break;
            }
          case EnumSliderCodeProperty.VolumePercent:
            {
              strLabel = DhtWmcRes.SH.LabelVolume;
              break;
            }
        }
        return strLabel;
      }
    }


    private int minimum;
    public int Minimum
    {
      get { return minimum; }
      set { minimum = value; }
    }
    private int maximum;
    public int Maximum
    {
      get { return maximum; }
      set { maximum = value; }
    }

    public int SliderPos
    {
      // Unboxes the reflected value as an int on every read. Nothing is cached, so a change made
      // outside this class shows up on the next read.
      get { return (int)piParameter.GetValue(devState, null); } 
      set 
      { 
        // Writing the value the property already holds does nothing, so no notifications fire.
        if (SliderPos != value)
        {
          piParameter.SetValue(devState, value, null);
          FireChanged();
        }
      }
    }
    public string SliderPosText
    {
      get { return piParameter.GetValue(devState, null).ToString(); }
    }

    /// <summary>
    /// Raises every property derived from the position, because ThumbInset, SliderPosText, IsAtMin
    /// and IsAtMax are all computed from it.
    /// </summary>
    private void FireChanged()
    {
          FirePropertyChanged ("SliderPos");
          FirePropertyChanged ("ThumbInset");
          FirePropertyChanged ("SliderPosText");
          FirePropertyChanged ("IsAtMin");
          FirePropertyChanged ("IsAtMax");
    }

    public void NextValue()
    {
      // Stepping stays within [minimum, maximum], so at maximum this call does nothing. Each step
      // goes through the SliderPos setter, which writes the value and notifies.
      if (SliderPos < maximum)
      {
        SliderPos++;
      }
    }
    public void PreviousValue()
    {
      if (SliderPos > minimum)
      {
        SliderPos--;
      }

    }


    public Inset ThumbInset
    {
      // The left margin is the offset plus one step per position, truncated to int. For example,
      // offset 10, step 2.5 and position 3 give 17.5, which is drawn at 17.
      get { return new Inset ((int)(thumbLeftMarginOffset + (thumbLeftMarginStep * SliderPos)), thumbTopMargin, 0, 0); }
    }

    public bool Enabled
    {
      get { return (bool)piEnabled.GetValue(devState, null); }
    }

    public bool IsFocused
    {
      get { return (bool)piFocused.GetValue(devState, null); }
      set
      {
        // Writes only when the focus state differs. This class raises no notification of its own
        // for focus, and devState_PropertyChanged does not forward focus changes.
        if (value != IsFocused)
        {

          piFocused.SetValue(devState, value, null);
        }
      }
    }
    public bool IsAtMax
    {
      get { return (SliderPos==maximum); }
    }
    public bool IsAtMin
    {
      get { return (SliderPos == minimum); }
    }
  }

}
