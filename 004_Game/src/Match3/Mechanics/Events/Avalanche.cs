namespace Match3.Mechanics.Events {
	/**
	 * Avalanche event.
	 */
	public enum Avalanche {
		
		/**
		 * Avalanche started.
		 */
		AvalancheStart,
		
		/**
		 * Avalanche ended.
		 */
		AvalancheEnd
		
	}
	
}
