/*
 * Contract for running a button's action, given the Inventor application and a context map.
 */
using Inventor;

namespace RadeonProRender.Interfaces
{
    internal interface IButtonAction
    {
        bool ButtonAction(Application inventorApp, NameValueMap context);
    }
}
