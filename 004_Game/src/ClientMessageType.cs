/// <summary>
/// Numeric codes for message kinds, each assigned explicitly, so the order of members has no effect
/// on their values; changing a number changes the code used. Ping and the error codes sit below 10,
/// the greeting codes at 16 and 17, and the PvP codes between 24 and 45. Inventory and purchase
/// codes run from 49 to 66, and the Fake kinds from 80 to 83. Many numbers match the same-named
/// members of ServerMessageType.
/// </summary>
public enum ClientMessageType
{
    SessionInvalid = 7,

    // Приветствия
    NewPlayer = 16,		            //При успешной регистрации
    KnownPlayer = 17,	            //Successfully enter into an existing session of the game

    ReadyToFight = 24,              //Get heroes and their items with last updating
    ReturnPvpQueue = 44,            //Return back to PvP queue.

    // PvP бои и игра после нее.
    StartPvP = 32,		            //Утверждает начало/продолжение боя до следующей паузы
    NextTurn = 34,		            //Ход одного из бойцов
    Move = 35,
    YouLose = 37,	                //Досрочное окончание боя
    YouWin = 38,		            //Победа в бою
    NoUpdate = 39,

    ExitPvP = 40,		            //Выход из боя
    TimeIsOver = 43,	            //Время на ход вышло
    GameState = 45,                 //Получение состояния игры после ошибки

    // Инвентарь и магазин инвентаря
    ReceiveItem = 49,	        // Предмет принят от сервера
    SellItem = 50,				// Продать предмет за soft currency
    ReforgeItem = 51,			// Переплавить предмет в items
    BuyChest = 52,				// Купить и открыть сундук
    BuyInventory = 53,			// Купить предмет

    GetCurrencyInfo = 65,		// Получить информацию о покупках

    BuySku = 66,				// Купить у гугла

    FakeStartPvP = 80,
    FakeMove = 82,
    FakeSync = 83,

    Ping = 2,
    WrongPacket = 6,         // Пакет испорчен
    InternalError = 8,       // Внутренняя ошибка сервера

}
