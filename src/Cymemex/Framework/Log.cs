// Declared so that the VIP files' `using Cymemex.Framework.Log;` resolves; nothing in src/ is in it.
namespace Cymemex.Framework.Log { }
