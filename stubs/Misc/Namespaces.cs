// Stand-in for package namespaces the game only imports (nothing from them is used): each is declared empty so its `using` resolves.
namespace UnityEngine.Serialization { }
namespace UnityEngine.Animations { }
namespace UnityEngine.Profiling { }
namespace UnityEngine.PlayerLoop { }
namespace UnityEngine.Scripting { }
namespace Doozy.Engine.Utils { }
namespace Sirenix.OdinInspector { }
namespace Sirenix.Utilities { }
namespace DTT.Utils.Extensions { }
namespace FIMSpace.Basics { }
namespace KartGame.KartSystems { }
namespace Demo._10_Kart.Scripts { }
namespace UG.Scripts.HighlightSubsystem { }
namespace RandomNameGenerator { }
namespace Sounds { }
namespace UnityEngine.Rendering.PostProcessing { }
namespace DarkTonic.MasterAudio { }
