/// <summary>
/// On click, toggles the map system between fullscreen and normal view, entering the local player's
/// menu when going fullscreen and exiting it, with panning stopped, when leaving.
/// </summary>
public class KGFMapNGUIFullscreen : UnityEngine.MonoBehaviour
{
    private void OnClick()
    {
        KGFMapSystem map = KGFAccessor.GetObject<KGFMapSystem>();
        if (map != null)
        {
            if (map.GetFullscreen())
            {
                ((LocalPlayer)UnityEngine.Object.FindObjectOfType(typeof(LocalPlayer))).ExitMenu();
                map.StopMapPanning();
            }
            else
            {
                ((LocalPlayer)UnityEngine.Object.FindObjectOfType(typeof(LocalPlayer))).EnterMenu();
            }
            map.SetFullscreen(!map.GetFullscreen());
            // Reads the state after the toggle, so static mode is on exactly while fullscreen.
            map.SetModeStatic(map.GetFullscreen());
            map.SetClickUsed();
        }
    }
}
