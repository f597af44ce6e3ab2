// Declared so that the dialogs' `using Cymemex.Framework.UI;` resolves; nothing in src/ is in it.
namespace Cymemex.Framework.UI { }
