/*
 * Requires one parameterless HideKeyboard method with no return value.
 */
namespace DortaTec.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
      
    }
}
