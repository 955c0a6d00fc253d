/*
 * Converts one object to another; SNMPObjectList uses it to wrap each stored item.
 */
using System;

namespace MibParsing {
	internal delegate Object ObjectWrapper(Object o);
}
