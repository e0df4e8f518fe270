// Stand-in for the shop's servers mobile.api.shop.example and shop.example: member accounts and push devices.
using System.Text.Json;

public class Member
{
    public int Id { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string MiddleName { get; set; }
    public string Email { get; set; }
    public string XmlId { get; set; }
    public string ParentXmlId { get; set; }
    public bool? Norequest { get; set; }
}

public record Registration(string Login, string Password, string ConfirmPassword, string Email,
    string FirstName, string LastName, string MiddleName, string ParentXmlId);

public class Shop
{
    readonly Lock gate = new();

    public List<Member> Members { get; }
    public List<string> Devices { get; } = new();

    public Shop()
    {
        var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        Members = JsonSerializer.Deserialize<List<Member>>(json, new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
    }

    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public Member FindByLogin(string login)
    {
        lock (gate) return Members.Find(m => Same(m.Login, login));
    }

    public Member FindByXmlId(string xmlId)
    {
        lock (gate) return Members.Find(m => m.XmlId == xmlId);
    }

    public bool SignIn(string login, string password) => FindByLogin(login) is Member m && m.Password == password;

    public List<Member> Search(string text)
    {
        bool Has(string s) => s != null && s.Contains(text, StringComparison.OrdinalIgnoreCase);
        lock (gate)
            return Members.FindAll(m => Has(m.Login) || Has(m.FirstName) || Has(m.LastName) || Has(m.MiddleName)
                || Has($"{m.FirstName} {m.LastName}"));
    }

    public string Register(Registration r)
    {
        if (string.IsNullOrEmpty(r.Login) || string.IsNullOrEmpty(r.Password) || string.IsNullOrEmpty(r.Email))
            return "login, password and email are required";
        if (r.Password != r.ConfirmPassword)
            return "passwords do not match";
        lock (gate)
        {
            if (Members.Exists(m => Same(m.Login, r.Login)))
                return "login is already taken";
            Members.Add(new Member
            {
                Id = Members.Select(m => m.Id).DefaultIfEmpty().Max() + 1,
                XmlId = (Members.Select(m => long.TryParse(m.XmlId, out var n) ? n : 0).DefaultIfEmpty().Max() + 1).ToString(),
                Login = r.Login, Password = r.Password, Email = r.Email, FirstName = r.FirstName,
                LastName = r.LastName, MiddleName = r.MiddleName, ParentXmlId = r.ParentXmlId
            });
        }
        return null;
    }

    public void AddDevice(string id)
    {
        lock (gate) if (!string.IsNullOrEmpty(id) && !Devices.Contains(id)) Devices.Add(id);
    }

    public void DeleteDevice(string id)
    {
        lock (gate) Devices.Remove(id);
    }
}
