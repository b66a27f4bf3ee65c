// An int kept xor-masked in memory with a random mask per value.
public struct safeInt {
	int masked, mask;

	public static implicit operator safeInt(int i) {
		int mask = System.Random.Shared.Next();
		return new safeInt { masked = i ^ mask, mask = mask };
	}

	public static implicit operator int(safeInt s) {
		return s.masked ^ s.mask;
	}

	public static safeInt operator ++(safeInt s) {
		return (int)s + 1;
	}

	public override string ToString() {
		return ((int)this).ToString();
	}

	public string ToString(string format) {
		return ((int)this).ToString(format);
	}
}
