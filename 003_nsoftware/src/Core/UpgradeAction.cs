/*
 * Four upgrade choices with explicit Int32 values 0 through 3.
 */
namespace Core {
public enum UpgradeAction : int {
	cuaUpgrade = 0,
	cuaArchiveBaseline = 1,
	cuaArchiveExtended = 2,
	cuaTimestamp = 3,
}

}
