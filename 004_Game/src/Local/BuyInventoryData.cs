/*
 * Holds the single outcome of an inventory purchase: it starts as Waiting, and Complete sets the
 * status only once, ignoring later calls.
 */
namespace Local
{
  internal sealed class BuyInventoryData
  {
    internal enum Status { Waiting, Ok, NotEnoughMoney }
    
    internal BuyInventoryData()
    {
      CurrentStatus = Status.Waiting;
    }

    internal Status CurrentStatus { get; private set; }

    internal void Complete(Status status)
    {
      if (CurrentStatus == Status.Waiting) CurrentStatus = status;
    }
  }
}
