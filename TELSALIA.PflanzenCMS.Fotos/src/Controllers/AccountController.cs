/*
 * Builds the login page and carries a login attempt from form input to a stored session. Login
 * creates the view model, fills endpoint and user name from the settings service and wires its
 * commands. The login command checks connectivity, validates and trims the fields, then runs the
 * protected login helper through TryOrAbort. The helper calls the account repository and either
 * copies token, member, user and logo data onto the model or records errors. Only when the model
 * stays valid does the command copy those values into settings, set the unit of work token and
 * invoke the caller's LoggedIn callback.
 */
using Microsoft.AppCenter.Analytics;
using TELSALIA.PflanzenCMS.Fotos.Args;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using SELTARIX.Library;
using SELTARIX.Library.Services;
using SELTARIX.Locale;
using static SELTARIX.Locale.Texts;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class AccountController : BaseController
    {
        /// <summary>
        /// Static, so one value serves every instance; when it is null or empty, Login sets the
        /// register command to null.
        /// </summary>
        public static string LinkRegister { get; set; }
        /// <summary>
        /// Same rule as LinkRegister, for the password-forgotten command.
        /// </summary>
        public static string LinkPasswordForgotten { get; set; }

        /// <summary>
        /// Runs one login call and writes the outcome onto the model. A server error goes to the
        /// Username field. A thrown exception goes to the Endpoint field only when an endpoint is
        /// asked for, and is rethrown otherwise.
        /// </summary>
        protected async Task login(AccountLoginViewModel model)
        {
            using (model.BeginUpdate())
            {
                using (model.ModelState.BeginUpdate())
                {
                    // Set before the login call, which runs through the same unit of work.
                    if (model.NeedEndpoint)
                        UnitOfWork.EndPoint = model.Endpoint;

                    try
                    {
                        var login = await UnitOfWork.Account.Login(model.Username, model.Password);

                        if (!string.IsNullOrEmpty(login.Error))
                            model.ModelState.AddError(m => m.Username, login.Error);
                        else
                        {
                            if (model.ModelState.Valid)
                            {
                                model.Token = login.Token;
                                model.MemberID = login.MemberID;
                                // Logo may be null, in which case LogoID and LogoUrl are null too.
                                model.LogoID = login.Logo?.ID;
                                model.UserID = login.UserID;
                                model.User = login.User;
                                model.LogoUrl = login.Logo?.Url;
                                model.Member = login.Member;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        if (model.NeedEndpoint)
                        {
                            // Looks at the exception and its direct inner exception for a failed
                            // host lookup, which gets a fixed message in place of the raw one.
                            if (e.Message.Contains("NameResolutionFailure") || (e.InnerException != null && e.InnerException.Message.Contains("NameResolutionFailure")))
                                model.ModelState.AddError(m => m.Endpoint, "Adresse nicht korrekt");
                            else
                                model.ModelState.AddError(m => m.Endpoint, e.Message);
                        }
                        else
                            throw e;
                    }
                }
            }
        }

        public Page Login(LoginArgs args)
        {
            Analytics.TrackEvent("Login");

            var model = Kernel.Get<AccountLoginViewModel>();
            var settings = Kernel.Get<Services.ISettingsService>();

            model.Args = args;
            model.NeedEndpoint = args.NeedEndpoint;
            // These fields are filled from the last attempt, because the command writes endpoint
            // and user name back to settings even when validation fails.
            model.Endpoint = settings.EndPoint;
            model.Username = settings.UserName;
            model.AboutCommand = new Command(() => Navigation.NavigateTo((HomeController m) => m.About()));
            // The link is read twice: once when Login runs, to decide whether the command exists,
            // and again when the command runs, to build the Uri.
            model.RegisterCommand = !string.IsNullOrEmpty(AccountController.LinkRegister) ? new Command(() => Navigation.NavigateTo((BrowserController m) => m.Browse(new System.Uri(AccountController.LinkRegister), _("Registrierung")))) : null;
            model.PasswordForgottenCommand = !string.IsNullOrEmpty(AccountController.LinkPasswordForgotten) ? new Command(() => Navigation.NavigateTo((BrowserController m) => m.Browse(new System.Uri(AccountController.LinkPasswordForgotten), _("Passwort vergessen")))) : null;
            model.LoginCommand = new Command(async () =>
            {
                var connectivityService = Kernel.Get<IConnectivityService>();
                // The offline check comes before validation, so no field errors are added while
                // offline.
                if (!connectivityService.IsConnected)
                {
                    await DisplayAlert("Fehler", "Sie sind aktuell nicht mit dem Internet verbunden.", "OK");
                    return;
                }

                // The three checks run in one ModelState update, so each empty field gets its own
                // error, but the alert below shows only the first.
                using (model.ModelState.BeginUpdate())
                {
                    if (model.NeedEndpoint && string.IsNullOrEmpty(model.Endpoint))
                        model.ModelState.AddError(m => m.Endpoint, _("Bitte geben Sie eine URL ein!"));

                    if (string.IsNullOrEmpty(model.Username))
                        model.ModelState.AddError(m => m.Username, _("Bitte geben Sie einen Benutzernamen ein!"));
                    else
                        model.Username = model.Username.Trim();

                    if (string.IsNullOrEmpty(model.Password))
                        model.ModelState.AddError(m => m.Password, _("Bitte geben Sie ein Passwort ein!"));
                    else
                        model.Password = model.Password.Trim();
                }

                // Saved before the validity check, so even an invalid attempt keeps what was
                // typed; the password is not written to settings.
                settings.EndPoint = model.Endpoint;
                settings.UserName = model.Username;

                if (model.ModelState.Valid)
                {
                    // login runs only after validation passed. Errors it records, such as a server
                    // error or a bad address, are shown by the alert below.
                    if (await TryOrAbort(() => login(model)))
                    {
                        if (!model.ModelState.Valid)
                            await DisplayAlert("Fehler", model.ModelState.Errors.First().Value, "OK");
                        else
                        {
                            Kernel.Get<TELSALIA.Data.CMS.Interfaces.IContext>().InvalidateAll();

                            settings.Token = model.Token;
                            settings.MemberID = model.MemberID;
                            settings.UserID = model.UserID;
                            settings.Member = model.Member;
                            settings.User = model.User;
                            settings.LogoID = model.LogoID;
                            settings.LogoUrl = model.LogoUrl;

                            // Read back from settings right after it was written, so the unit of
                            // work and settings hold the same token.
                            UnitOfWork.Token = settings.Token;

                            if(args.NeedEndpoint)
                                UnitOfWork.EndPoint = model.Endpoint;

                            // With no callback set, the command ends with the session stored.
                            args.LoggedIn?.Invoke();
                        }
                    }
                }
                else
                {
                    await DisplayAlert(_("Anmelden"), model.ModelState.Errors.Select(m => m.Value).First(), "OK");
                }
            });

            return Page(model, "Login", _("Anmeldung"));
        }
    }
}
