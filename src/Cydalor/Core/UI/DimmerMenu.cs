/*
 * Two empty UIMenu subclasses whose distinct types serve as separate UIManager keys.
 */
using UnityEngine;
using Cydalor.Core;

namespace Cydalor.Core.UI
{
    public class DimmerMenu : UIMenu
    {

    }

    public class FullDimmerMenu : UIMenu
    {
        
    }
}
