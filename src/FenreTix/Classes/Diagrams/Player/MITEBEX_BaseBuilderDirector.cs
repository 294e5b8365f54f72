/*
 * Template for building an output from an input. Execute checks the input and the externally
 * assigned Builder, starts a build, lets the subclass feed the builder in DriveBuilder, and
 * returns what End produces.
 */
using System;

using System.Runtime.InteropServices;

using FenreTix.Classes.DesignPatterns.Builder;
using FenreTix.Classes.DesignPatterns.Command;
using FenreTix.Classes.Security;






namespace FenreTix.Classes.Diagrams.Player
{
  [ComVisible(true)]
	public abstract class MITEBEX_BaseBuilderDirector<ParamType,OutputType> : MITEBEX_IHasBuilder<OutputType>,  MITEBEX_ICommand<ParamType, OutputType, MITEBEX_IIdentityProfile> where OutputType:class 
	{

		#region abstract
		/// <summary>
		/// Called between Builder.Start and Builder.End with a non-null item. Implementations add
		/// parts through Builder.
		/// </summary>
		protected abstract void DriveBuilder(ParamType item, MITEBEX_IIdentityProfile identity);

		#endregion



		#region MITEBEX_ICommand implementation
		public MITEBEX_IBuilder<OutputType> Builder
		{
			get;set;
		}

		public OutputType Execute(ParamType item, MITEBEX_IIdentityProfile identity)
		{
			// When ParamType is a non-nullable value type, this check never fails.
			if (item == null)
			{
				throw new ArgumentNullException("item",
              "Cannot generate a new '" + typeof(OutputType).FullName + "' without a valid instance of '" + typeof(ParamType).FullName + "'");

			}

			if (Builder == null)
			{
				throw new InvalidOperationException
             ("Cannot create a new '" + typeof(OutputType).FullName + "' without a valid instance of '" + typeof(MITEBEX_IBuilder<OutputType>).FullName + "'");

			}

			
			// Only the build this call started is ended on failure, and the original error is
			// rethrown with its stack trace, even when that End fails too.
			Builder.Start(null);
			try
			{
				DriveBuilder(item, identity);
				// If End itself throws here, the catch block calls End a second time before
				// rethrowing.
				return Builder.End();
			}
			catch (Exception)
			{
				try
				{
					Builder.End();
				}
				catch (Exception)
				{
				}
				throw;
			}	
		}
		

 
		#endregion

	}
}
