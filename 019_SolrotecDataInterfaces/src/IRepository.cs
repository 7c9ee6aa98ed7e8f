/*
 * Repository contracts: a locator hands out an IRepository by entity and key type. IRepository
 * reports success as a flag from insert-or-update and delete. IRepository2 splits insert from
 * update and adds an explicit Save.
 */
using System.Collections.Generic;

namespace Solrotec.Data.Interfaces
{
	public interface IRepositoryLocator
	{
		IRepository<TEntity, TKey> Get<TEntity, TKey>() where TEntity : class;
	}

	public interface IRepository<TEntity, TKey> where TEntity : class
	{
		TEntity New(TKey id);
		TEntity GetById(TKey id);
		bool InsertOrUpdate(TEntity entity);
		IEnumerable<TEntity> All();
		string[] AllNames { get; }
		/// <summary>
		/// Returns every entity projected through func.
		/// </summary>
		IEnumerable<T> All<T>(System.Func<TEntity, T> func);
		bool Delete(TKey id);
	}


	public interface IRepository2<TEntity, TKey>
		where TEntity : class
	{
		IEnumerable<TEntity> GetAll();
		TEntity GetById(TKey id);
		void Insert(TEntity entity);
		void Delete(TKey id);
		void Update(TEntity entity);
		void Save();
	}
}
