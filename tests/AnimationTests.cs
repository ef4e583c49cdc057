/*
 * Sends the animation handlers and a typing command through the scene, then checks the Switch
 * animator's bools, the static switch flags and the digits field.
 */
using Xunit;

public class AnimationTests : SceneTests
{
    public AnimationTests(Folders folders) : base(folders) { }

    [Fact]
    public void HoverSetsAndClearsMouseEnter()
    {
        Run("MouseEnter");
        Assert.True(scene.switchAnimator.GetBool("MouseEnter"));
        Run("MouseExit");
        Assert.False(scene.switchAnimator.GetBool("MouseEnter"));
    }

    [Fact]
    public void EachSwitchPressFlipsOnAndItsFlag()
    {
        Run("ToggleFullscren_SwitchOn");
        Assert.True(scene.switchAnimator.GetBool("on") && UiAnimationManager.ToggleFullscreen_Switch_is_on);
        Run("ToggleFullscren_SwitchOn");
        Assert.False(scene.switchAnimator.GetBool("on") || UiAnimationManager.ToggleFullscreen_Switch_is_on);

        Run("ToggleAutostart_SwitchOn");
        Assert.True(scene.switchAnimator.GetBool("on") && UiAnimationManager.ToggleAutostart_is_on);
        // Every switch handler gets the same Animator, but each keeps its own static flag, so the
        // autostart press leaves the fullscreen flag off.
        Assert.False(UiAnimationManager.ToggleFullscreen_Switch_is_on);
    }

    [Fact]
    public void DigitsFieldKeepsOnlyDigits()
    {
        Run("type IF_Digits 12a3-");
        Assert.Equal("123", scene.IF_Digits.text);
    }
}
