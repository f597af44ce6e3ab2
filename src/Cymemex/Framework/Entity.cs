// Declared so that `using Cymemex.Framework.Entity;` resolves; nothing in src/ is in it.
namespace Cymemex.Framework.Entity { }
