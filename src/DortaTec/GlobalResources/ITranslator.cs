/*
 * Requires a single parameterless StartTranslate method with no return value.
 */
namespace DortaTec.GlobalResources
{
    public interface ITranslator
    {

        void StartTranslate();
    }
}
