// Stand-in for Firebase's FirebaseApp and DependencyStatus (namespace Firebase). Firebase is not rebuilt
// here: the dependency check always reports Available and fixing them has nothing to do.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
