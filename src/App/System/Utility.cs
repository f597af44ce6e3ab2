// Declared so that the puzzle screens' `using App.System.Utility;` resolves; nothing in src/ is in it.
namespace App.System.Utility { }
