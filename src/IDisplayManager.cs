/*
 * Gives the display bindings, which TTGlobals reads for the auto canvas size.
 */
using System.Collections.Generic;

public interface IDisplayManager
{
    List<DisplayBinding> GetDisplayBindings();
}
