/*
 * Fills a data context from a DTO that carries a list of per-locale entries. When the DTO or the
 * locale changes, it finds the entry for the current locale and hands it to Translate, which
 * subclasses override to copy localized values. Both change handlers are sealed, so Translate is
 * the only hook a subclass has.
 */
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts
{
	public class LocaleDtoDataContext<TDto, TDtoLocale> :
		DtoDataContext<TDto>
			where TDto : IDLocaleDto<TDtoLocale>
			where TDtoLocale : ItemLocaleDto
	{
		protected virtual void Translate(TDto dto, TDtoLocale dtoLocale, LocaleContext locale)
		{
		}


		protected sealed override void OnLocaleChanged(LocaleContext locale)
		{
			base.OnLocaleChanged(locale);

			// dtoLocale is null when the DTO has no Locales list or no entry matches the locale
			// ID, so Translate must handle a null entry.
			var dtoLocale = Dto.Locales?.Find(l => l.LocaleID == locale?.ID);

			Translate(Dto, dtoLocale, locale);
		}


		protected sealed override void OnDtoChanged(TDto dto)
		{
			base.OnDtoChanged(dto);

			// A new DTO is translated at once with the user's current locale, so it never shows
			// values for a stale or missing locale.
			OnLocaleChanged(Application?.User?.Locale);
		}


		/// <summary>
		/// Returns the first non-null argument, or null when there is none: ("a", null) gives "a",
		/// and (null, "b") gives "b".
		/// </summary>
		protected T GetNotNull<T>(params T[] values)
			where T : class
		{
			if (values != null)
				foreach (var value in values)
					if (value != null)
						return value;

			return null;
		}
	}
}
