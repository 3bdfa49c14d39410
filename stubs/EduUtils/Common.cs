// Stand-in for the maker's EduUtils library, namespace EduUtils.Common (the scene camera, the
// inspector's ReadOnly attribute), and the namespaces that src/ only names in `using`.
using UnityEngine;

namespace EduUtils.Common
{
    public class EDUCam
    {
        public static EDUCam Instance { get; } = new EDUCam();
        public Camera attachedCamera => Camera.main;
    }

    public class ReadOnlyAttribute : PropertyAttribute { }
}

namespace EduUtils { }
namespace EduUtils.Threads { }
namespace EduUtils.Data.CloudContent { }
namespace EduUtils.Data.Constants { }
namespace EduUtils.Data.Swagger.Model { }
namespace EduUtils.Data.Swagger.Model.Content { }
namespace EduUtils.UI { }
namespace EduUtils.Utils { }
namespace EduUtils.Utils.Tweens { }
