/*
 * One asset bundle of the bundle list: its name, its version in the list, the version combined
 * with the major bundle version (major * 10000 + version) and the full URL of its file.
 */
public class BundleParams
{
    public string name;
    public int version;
    public int fullVersion;
    public string fileName;
}
