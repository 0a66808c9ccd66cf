// Part of the RCM skinning stand-in (see cRCM.cs): the kinds of control it can be given images for.
namespace RCM
{
    public enum ControlType
    {
        Button,
        CheckBox,
        RadioButton,
        TabControl
    }
}
