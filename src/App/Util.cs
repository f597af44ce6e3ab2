// Declared so that the entity files' `using App.Util;` resolves; nothing in src/ is in it.
namespace App.Util { }
