// The game's own namespaces that files import but that hold no type these sources use.
namespace TalnoDex.Scripts.Data { }
namespace TalnoDex.Scripts.Environments { }
namespace TalnoDex.Scripts.Misc { }
namespace TalnoDex.Scripts.Resource { }
namespace TalnoDex.Scripts.Gadgets { }
namespace TalnoDex.Scripts.HUD { }
namespace TalnoDex.Scripts.LocalLevel { }
namespace TalnoDex.Scripts.NonPlayer.FootStepSounds { }
namespace TalnoDex.Scripts.Saving { }
namespace GameInput { }
namespace TalnoDex.Scripts.Events { }
namespace TalnoDex.Scripts.NonPlayer.Weapon { }
namespace TalnoDex.Scripts.Vehicles { }
namespace TalnoDex.Scripts.Player.HUB { }
namespace TalnoDex.Scripts.FPSController { }
namespace TalnoDex.Scripts.Elevators { }
namespace TalnoDex.Scripts.HelpingScriptsAndShortcuts { }
