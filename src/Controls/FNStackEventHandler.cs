/*
 * Delegate types for stack events and back-button taps, with typed arguments.
 */
namespace IxlaRel.OpenGL.UI.Controls
{
    public delegate void FNStackEventHandler(object sender, FNStackEventArgs e);

    public delegate void FNBackButtonTappedEventHandler(object sender, FNBackButtonTappedEventArgs e);
}
