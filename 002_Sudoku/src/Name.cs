///<summary>Retains name with translatable string.</summary>
class Name {
	private string name;

	///<summary>Initializes a new instance of the Name class.</summary>
	public Name(string name) {
		// The untranslated key is kept; translation happens on every ToString call.
		this.name = name;
	}

	///<summary>Gets a translated string representation of the data encapsulated by the current object.</summary>
	public override string ToString() {
		return Local.GetName(name);
	}

	///<summary>Implicit conversion from string to Name.</summary>
	public static implicit operator Name(string name) {
		return new Name(name);
	}

	///<summary>Explicit conversion from Name to string.</summary>
	public static explicit operator string(Name name) {
		// A null Name throws here.
		return name.ToString();
	}
}
