// Stand-in: the namespaces that the scripts only import (Spine.Unity, QFramework, UnityEngine.SceneManagement); compiled into src/Game.csproj.
namespace Spine.Unity
{
}

namespace QFramework
{
}

namespace UnityEngine.SceneManagement
{
}
