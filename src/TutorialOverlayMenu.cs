/*
 * Menu type that adds nothing beyond UIMenu.
 */
using Cydalor.Core.UI;

public class TutorialOverlayMenu : UIMenu {
}
