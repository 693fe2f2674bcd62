namespace Jallevo.HMRC.MTD {
    // Class used to check the cpu id.
    internal class CpuID {

        /// <summary>
        /// The constructor does nothing and the class holds no state.
        /// </summary>
        public CpuID() {

        }
    }
}
