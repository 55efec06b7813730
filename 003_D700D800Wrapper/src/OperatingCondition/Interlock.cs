/*
 * Declares a class with no fields or methods and a constructor that does nothing.
 */
namespace D700D800Wrapper.OperatingCondition
{
    public class Interlock
    {
        public Interlock()
        {

        }
    }
}
