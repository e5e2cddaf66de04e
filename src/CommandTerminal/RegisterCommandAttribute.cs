using System;

namespace CommandTerminal
{
	/// <summary>
	/// Applied to static methods to create terminal commands.
	/// </summary>
	[AttributeUsage (AttributeTargets.Method)]
	public class RegisterCommandAttribute : Attribute
	{
		/// <summary>
		/// Defaults to 0: with no minimum set, zero arguments are allowed.
		/// </summary>
		int min_arg_count;

		/// <summary>
		/// Minimum valid number of arguments
		/// </summary>
		public int MinArgCount {
			get {
				return min_arg_count;
			}
			set {
				min_arg_count = value;
			}
		}

		/// <summary>
		/// Starts at -1, so leaving it unset means no upper limit.
		/// </summary>
		int max_arg_count = -1;

		/// <summary>
		/// Maximum valid number of arguments (-1, to indicate no maximum argument count)
		/// </summary>
		public int MaxArgCount {
			get {
				return max_arg_count;
			}
			set {
				max_arg_count = value;
			}
		}

		/// <summary>
		/// The name of this command.
		/// </summary>
		public string Name {
			get;
			set;
		}

		/// <summary>
		/// The explanation of this command
		/// </summary>
		public string Help {
			get;
			set;
		}

		/// <summary>
		/// A brief example of this command's usage.
		/// </summary>
		public string Hint {
			get;
			set;
		}

		/// <summary>
		/// Construct a new command
		/// </summary>
		/// <param name="command_name">The name of the command
		/// as it will be called in the terminal.</param>
		public RegisterCommandAttribute (string command_name = null)
		{
			// Stored as given, including null when no name is passed.
			this.Name = command_name;
		}
	}
}
