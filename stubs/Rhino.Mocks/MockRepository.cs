// Stand-in for Rhino Mocks, which no package registry here serves: only the member the tests call.
using System.Reflection;

namespace Rhino.Mocks
{
    public class MockRepository
    {
        public static T GenerateStub<T>() where T : class
        {
            return DispatchProxy.Create<T, StubProxy>();
        }

        public class StubProxy : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Every call gives null here. A Rhino Mocks stub remembers values set on its
                // properties.
                return null;
            }
        }
    }
}
