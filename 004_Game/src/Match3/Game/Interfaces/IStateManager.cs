namespace Match3.Game.Interfaces
{
	// Token: 0x02000373 RID: 883
	public interface IStateManager : IBaseInterface
	{
		// Token: 0x060010B9 RID: 4281
		void GoToMainMenu();

		// Token: 0x060010BA RID: 4282
		void GoToBattle();
	}
}
