// The game's own namespaces that src/ names only in `using` lines; nothing in them is used.
namespace AssetBundles { }
namespace Bakusou { }
namespace Consts { }
namespace CuttleMigrate { }
namespace DATA_TABLE_CACHE { }
namespace DataTable { }
namespace Dorbetor.Cnx.ConnectingBase { }
namespace Dorbetor.RSA { }
namespace Extensions { }
namespace GoGacha { }
namespace Guild.Anyone { }
namespace Master { }
namespace MasterData { }
namespace MobileDataDef { }
namespace MobileSecurityData { }
namespace Network.Exception { }	// inside namespace Network, write System.Exception in full
namespace PersistRenewal { }
namespace PlayMaker { }
namespace Quest2DResult { }
namespace Ralnezo.SessionData { }
namespace SERVER_PARAMETER_CACHE { }
namespace SHO { }
namespace UI_COMMON { }
namespace _NetTask { }
