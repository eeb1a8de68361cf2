namespace GooglePlayGames.BasicApi {
	/**
     * 
     * Encrypts or decrypts a byte data return an encrypted/decrypted data
     * @param bool encrypt if true, data will be encrypted - if false data will be decrypted
     * @param byte[] data raw data to encrypt or decrypt
     * @return byte[] encrypted or decrypted data.
     */
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);

	/**
     * Handles information about loaded cloud data
     */
	public interface OnStateLoadedListener{

        /**
         * This method is called after the implemented method is used  
         * to request the data from the server
         *
         * @param bool success indicates if the operation was successful.
         * @param int slot is the specific slot of the data.
         * @param byte[] data the data returned from the server.
         */
        void OnStateLoaded(bool success, int slot, byte[] data);

        /**
         * This method is called when a conflict in the cloud is found when loaded. If 
         * you have different data for the same slot in the device and the cloud this 
         * method is called and it is expected that this method resolve the conflict
         * by using the data provided as an argument and return the resultant data.
         *
         * @param int slot is the specific slot of the data.
         * @param byte[] localData is the data stored in the device.
         * @param byte[] serverData is the data stored in the cloud.
         * @return byte[] data the resolved data that is desired.
         */
        byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);


        /**
         * This method is called after the implemented method is used  
         * to save the data to the server
         *
         * @param bool success indicates if the operation was successful.
         * @param int slot is the specific slot of the data.
         */
        void OnStateSaved(bool success, int slot);
	}

}
