/*
 * Sets animator booleans for button hover and for the fullscreen and autostart switches. Each
 * switch's state is a static flag shared by every instance; a toggle sends the inverted flag to
 * the animator's "on" parameter and then stores it. Both flags start false, so the first toggle
 * turns a switch on.
 */
using UnityEngine;

public class UiAnimationManager : MonoBehaviour
{



    public void MouseEnter(Animator animator) => animator.SetBool("MouseEnter", true);

    public void MouseExit(Animator animator) => animator.SetBool("MouseEnter", false);

    public void ToggleFullscren_SwitchOn(Animator animator)
    {
        ToggleSwitchOn(animator, !ToggleFullscreen_Switch_is_on);
        ToggleFullscreen_Switch_is_on = !ToggleFullscreen_Switch_is_on;
    }

    public void ToggleAutostart_SwitchOn(Animator animator)
    {
        ToggleSwitchOn(animator, !ToggleAutostart_is_on);
        ToggleAutostart_is_on = !ToggleAutostart_is_on;
    }



    public static bool ToggleFullscreen_Switch_is_on = false;
    public static bool ToggleAutostart_is_on = false;


    public static void ToggleSwitchOn(Animator animator, bool set_on)
    {
        //  name in animator  
        animator.SetBool("on", set_on);
    }
}
