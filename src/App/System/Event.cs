// Declared so that the mission dialogs' `using App.System.Event;` resolves; nothing in src/ is in it.
namespace App.System.Event { }
