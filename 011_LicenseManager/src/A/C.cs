using System.Collections.Generic;
namespace A{internal delegate void StateChangedHandler(TO newState,TO lastState);internal sealed class
SwitchMap{internal static Dictionary<string,int>Map;}}
