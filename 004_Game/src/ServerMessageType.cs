/// <summary>
/// Numeric codes for message kinds, all assigned explicitly. It shares many names and numbers with
/// ClientMessageType, but adds codes such as 18, 33, 36, 41, 42, 84 and 161, and lacks others such
/// as 34, 37 and 38. FakeEndPvP is 81, one above ClientMessageType's FakeStartPvP.
/// </summary>
public enum ServerMessageType
{
    // Приветствия
    NewPlayer = 16,			// При успешной регистрации
    KnownPlayer = 17,		// При успешном входе в игру
    PlayerInfo = 18,

    ReadyToFight = 24,      // Прислыает информацию об героях, инвентаре и т.п.

    // PvP битвы и все что с ними связано.
    StartPvP = 32,			// Запускает битву
    Update = 33,            // This item has been changed.
    Move = 35,		        // Чей-то ход
    GameLoaded = 36,
    ExitPvP = 40,
    GiveUp = 41,			// Досрочно закончить бой
    AnimationsOver = 42,	// Все эффекты призройдены

    GameState = 45,			// Возвращение текущего состояния игры после ошибки

    // Магазин инвентаря
    ReceiveItem = 49,		// Предмет принят от сервера
    SellItem = 50,			// Продать предмет за soft currency
    ReforgeItem = 51,		// Переплавить предмет в items
    BuyChest = 52,			// Купить сундук
    BuyInventorySlots = 53,	// Купить инвентарь

    GetCurrencyInfo = 65,	// Выслать информацию о покупках

    BuySku = 66,			// Купить у гугла

    FakeEndPvP = 81,        // False packet
    FakeMove = 82,		    // False packet
    FakeSync = 83,          // False packet
    FakePvPRestore = 84,    // False packet

    StatisticsSession = 161,

    Ping = 2,               //Для тестов
}
