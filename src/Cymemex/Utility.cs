// Declared so that `using Cymemex.Utility;` resolves; nothing in src/ is in it.
namespace Cymemex.Utility { }
