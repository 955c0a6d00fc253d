namespace Status.Constants {
    internal sealed class StatusCodes : ConstantsBase {
        /// <summary>
        /// Runs once, before this class is first used, assigning three values.
        /// </summary>
        static StatusCodes() {
			Y = 0;
			f = 1;
			b = 2;
		}
	}
}
