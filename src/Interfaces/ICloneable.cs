/*
 * Declares a project-local Clone contract, the constraint on clustered data types.
 */
using System;
namespace DateExtractor.Interfaces
{
	internal interface ICloneable
	{
		object Clone ();
	}
}
