/*
 * Holds a test name given at construction and changeable afterwards.
 */
namespace DradeTia
{
    class FunctionToTest
    {
        public FunctionToTest(string TestName)
        {
            this.TestName = TestName;
        }

        public string TestName { get; set; }
    }
}
