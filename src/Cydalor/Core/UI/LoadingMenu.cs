/*
 * An empty UIMenu subclass, shown and hidden by type through UIManager.
 */
using UnityEngine;

namespace Cydalor.Core.UI
{
    public class LoadingMenu : UIMenu
    {
    }
}
